using UnityEngine.UI;

/// <summary>
/// The main menu panel: its version text.
/// </summary>
public class UIMenu : ControllerBase
{
    public Text txt_version;

    public static UIMenu Instance { get; protected set; }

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
}
