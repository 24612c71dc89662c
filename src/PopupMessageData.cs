/*
 * Describes one popup message: localized text, an optional sprite, a delay, a shown flag and an
 * optional callback. GetText resolves the text through the LocalizedString on each call.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class PopupMessageData
{
    public string name;
    public LocalizedString _text;
    public Sprite sprite;
    public float showDelay = 0;
    public bool showed = false;
    public Action action;

    public PopupMessageData(LocalizedString str_text, string name = "NewTooltip", Sprite sprite = null, float showDelay = 0, Action action = null)
    {
        this.name = name;
        this._text = str_text;
        this.sprite = sprite;
        this.showDelay = showDelay;
        this.action = action;
    }

    public string GetText()
    {
        return _text.GetText();
    }
}
