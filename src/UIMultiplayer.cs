using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The multiplayer panel: the game variant and a debug log of the room.
/// </summary>
public class UIMultiplayer : ControllerBase
{
    public Text txt_gameVariant;
    [SerializeField] Text txt_debug;

    public static UIMultiplayer Instance { get; protected set; }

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

    public void AddDebug(string text)
    {
        Debug.Log(text);
        if (txt_debug != null)
            txt_debug.text += text + "\n";
    }
}
