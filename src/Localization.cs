/*
 * Sets the sibling UI Text to the entry that matches the language chosen in
 * GameSettingsController. Each component subscribes to OnUpdateGameLanguage in Awake and
 * unsubscribes in OnDestroy, so a language change rewrites every live label, and Start fills the
 * text once when updateOnStart is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class Localization : MonoBehaviour
{
    Text text;

    /// <summary>
    /// Starts with empty Russian and English entries for the text to be filled in the inspector.
    /// </summary>
    [SerializeField]
    List<LocalizationData> _localizationDataList = new List<LocalizationData>() {
        new LocalizationData(GameLanguage.Russian), new LocalizationData(GameLanguage.English)
    };

    [SerializeField]
    bool updateOnStart = true;

    public Text GetText()
    {
        // The Text is looked up once and cached; RequireComponent ensures the GameObject has one.
        if (text == null)
        {
            text = GetComponent<Text>();
        }

        return text;
    }

    public List<LocalizationData> GetDataList()
    {
        return _localizationDataList;
    }

    /// <summary>
    /// Returns the first entry for the language, or null when the list has none, so duplicate
    /// entries after the first are ignored.
    /// </summary>
    public LocalizationData GetLanguage(GameLanguage language)
    {
        List<LocalizationData> dataList = GetDataList();
        if(dataList == null)
        {
            return null;
        }

        foreach(LocalizationData data in dataList)
        {
            if(data.GetLanguage() == language)
            {
                return data;
            }
        }

        return null;
    }

    private void Awake()
    {
        GameSettingsController.OnUpdateGameLanguage += UpdateLanguage;
    }

    private void OnDestroy()
    {
        GameSettingsController.OnUpdateGameLanguage -= UpdateLanguage;
    }

    void Start()
    {
        if (updateOnStart)
        {
            UpdateLanguage();
        }
    }

    /// <summary>
    /// Leaves the current text unchanged, and only logs, when the settings controller is missing or
    /// no entry matches.
    /// </summary>
    public void UpdateLanguage()
    {
        GameSettingsController settingsController = GameSettingsController.Instance;
        if(settingsController == null)
        {
            return;
        }

        GameLanguage language = settingsController.Language();
        LocalizationData localizationData = GetLanguage(language);
        if (localizationData == null)
        {
            Debug.Log("localization data not found! Language: " + language);
            return;
        }

        GetText().text = localizationData.GetText();
    }
}
