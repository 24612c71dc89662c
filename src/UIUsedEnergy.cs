/*
 * Shows, as text, the energy the local player has used in the rating game. It is refreshed on
 * every RatingGameController update and once when the events are connected.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows, while enabled, the energy the local player has used in the rating game.
/// </summary>
public class UIUsedEnergy : ControllerBase
{
    [SerializeField] Text txt_usedEnergy;

    public static UIUsedEnergy Instance { get; protected set; }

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
        RatingGameController.OnUpdatePlayerUsedEnergy += UpdateUsedEnergy;
        // Refreshes at once, so the text is right before the next energy use.
        UpdateUsedEnergy();
    }

    protected override void DisconnectFromEvents()
    {
        base.DisconnectFromEvents();
        RatingGameController.OnUpdatePlayerUsedEnergy -= UpdateUsedEnergy;
    }

    private void UpdateUsedEnergy()
    {
        // Under any other game controller the cast gives null and the text is left as it was.
        RatingGameController game = GameControllerBase.Instance as RatingGameController;
        if (game != null && txt_usedEnergy != null)
            txt_usedEnergy.text = game.GetUsedEnergy().ToString();
    }
}
