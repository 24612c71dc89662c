using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level menu: its start button.
/// </summary>
public class UILevel : ControllerBase
{
    [SerializeField] Button button_start;

    public static UILevel Instance { get; protected set; }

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

    public Button GetButtonStart()
    {
        return button_start;
    }
}
