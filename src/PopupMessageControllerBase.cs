using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows popups by name from its list: after the delay asked plus the popup's own, with its
/// localized text; a popup asked once only is not shown again. The game waits while it is open.
/// </summary>
public class PopupMessageControllerBase : ControllerBase
{
    [SerializeField] protected List<PopupMessageData> _popups = new List<PopupMessageData>();
    [SerializeField] protected string _noConnectionPopupName = "NoConnectionInfo";
    [SerializeField] protected Text txt_popup;

    private PopupMessageData _opened;

    public static PopupMessageControllerBase Instance { get; protected set; }

    /// <summary>
    /// Set on construction, so a subclass that replaces Awake is still the instance.
    /// </summary>
    public PopupMessageControllerBase()
    {
        Instance = this;
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Instance == this)
            Instance = null;
    }

    public void TryShowNoConnectionPopUp()
    {
        OpenPopup(_noConnectionPopupName, 0, false);
    }

    public virtual void OpenPopup(string name, float time = 0, bool oneTime = true, Action action = null)
    {
        PopupMessageData data = _popups.Find(p => p.name == name);
        if (data == null || (oneTime && data.showed))
            return;
        if (action != null)
            data.action = action;
        data.showed = true;
        StartCoroutine(ShowAfterDelay(data, time + data.showDelay));
    }

    private IEnumerator ShowAfterDelay(PopupMessageData data, float delay)
    {
        while (delay > 0f)
        {
            delay -= Time.deltaTime;
            yield return null;
        }
        _opened = data;
        if (txt_popup != null)
            txt_popup.text = data.GetText();
        Debug.Log("Popup " + data.name + ": " + data.GetText());
        ApplicationController.Instance?.OpenPopup();
    }

    /// <summary>
    /// What the popup's button does: the game goes on and the popup's action runs.
    /// </summary>
    public void ClosePopup()
    {
        if (_opened == null)
            return;
        PopupMessageData closed = _opened;
        _opened = null;
        ApplicationController.Instance?.SetNormalTimeScale();
        MenuController.Instance?.ReturnBack();
        closed.action?.Invoke();
    }
}
