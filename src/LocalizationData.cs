/*
 * Holds one language's text, which the inspector edits as a multi-line field; the constructor sets
 * only the language, so the text starts as an empty string.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class LocalizationData
{
    [SerializeField]
    GameLanguage _language;

    [TextArea]
    [SerializeField]
    string _text = string.Empty;


    public LocalizationData(GameLanguage language)
    {
        _language = language;
    }

    public GameLanguage GetLanguage()
    {
        return _language;
    }

    public string GetText()
    {
        return _text;
    }
}
