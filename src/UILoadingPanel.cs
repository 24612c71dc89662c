/*
 * Shows the description of each loading state that ApplicationController reports, found in the
 * list set in the editor. It also has a cancel button whose action and visibility
 * ActivateCancelButton sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading panel: the text of the current loading state, and a cancel button where the loading
/// can be cancelled.
/// </summary>
public class UILoadingPanel : ControllerBase
{
    [SerializeField] Text txt_loading;
    [SerializeField] Button button_cancel;
    [SerializeField] List<AppLoadingStateData> _states = new List<AppLoadingStateData>();

    public static UILoadingPanel Instance { get; protected set; }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    protected override void ConnectToEvents()
    {
        base.ConnectToEvents();
        ApplicationController.OnUpdateLoadingState += UpdateState;
    }

    protected override void DisconnectFromEvents()
    {
        base.DisconnectFromEvents();
        ApplicationController.OnUpdateLoadingState -= UpdateState;
    }

    public void ActivateCancelButton(Action onCancel, bool activate)
    {
        if (button_cancel == null)
            return;
        // Listeners are cleared first, so each call leaves only the action just given. With null
        // the button does nothing, but it can still be shown.
        button_cancel.onClick.RemoveAllListeners();
        if (onCancel != null)
            button_cancel.onClick.AddListener(() => onCancel());
        button_cancel.gameObject.SetActive(activate);
    }

    private void UpdateState(AppLoadingState state)
    {
        // A state missing from the list blanks the text instead of keeping the previous state's
        // text.
        AppLoadingStateData data = _states.Find(s => s.GetState() == state);
        if (txt_loading != null)
            txt_loading.text = data != null ? data.GetDescription() : string.Empty;
    }
}
