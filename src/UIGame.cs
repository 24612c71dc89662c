using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game panel: choosing what to launch, the restart button, and the damage and energy
/// numbers that show where they happen.
/// </summary>
public class UIGame : ControllerBase
{
    [SerializeField] Button button_restart;
    [SerializeField] Text _infoTextPrefab;
    [SerializeField] float _infoShowTime = 1f;

    public static event Action<CreatableObjectData> OnSelectObjectToLaunch;

    public static UIGame Instance { get; protected set; }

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

    public Button GetButtonRestart()
    {
        return button_restart;
    }

    /// <summary>
    /// What a launch button does: the local player's object of that name is chosen to launch, and
    /// touches aim it until a double tap returns them to the map.
    /// </summary>
    public void SelectObjectToLaunch(string name)
    {
        Player local = PlayerController.Instance != null ? PlayerController.Instance.GetLocalPlayer() : null;
        if (local == null)
            return;
        CreatableObjectData objData = local.GetConfig().GetCreatableObjectsTemplate().GetObject(name);
        if (objData == null)
            return;
        OnSelectObjectToLaunch?.Invoke(objData);
        TouchController.ControlType = TouchControlType.Object;
    }

    public void ShowDamage(Vector3 pos, int damage)
    {
        ShowInfo(pos, "-" + damage, Color.red);
    }

    public void ShowEnergyByKilledObject(Vector3 pos, int energy)
    {
        ShowInfo(pos, "+" + energy, Color.cyan);
    }

    private void ShowInfo(Vector3 pos, string text, Color color)
    {
        if (_infoTextPrefab == null)
            return;
        Text info = Instantiate(_infoTextPrefab, pos, Quaternion.identity);
        info.text = text;
        info.color = color;
        Destroy(info.gameObject, _infoShowTime);
    }
}
