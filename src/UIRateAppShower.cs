using UnityEngine;

/// <summary>
/// Asks to rate the app while it is not rated; an answer is saved and the question is not asked
/// again.
/// </summary>
public class UIRateAppShower : ControllerBase
{
    [SerializeField] GameObject panel_rateApp;

    public static UIRateAppShower Instance { get; protected set; }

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

    public override void EnableController()
    {
        base.EnableController();
        if (panel_rateApp != null)
            panel_rateApp.SetActive(!LocalPlayerData.IsRatedApp);
    }

    public void Answer(bool rate)
    {
        Debug.Log(rate ? "rate the app: opening the store page" : "rate the app: refused");
        LocalPlayerData.SaveRatedApp(true);
        if (panel_rateApp != null)
            panel_rateApp.SetActive(false);
    }
}
