using System;

/// <summary>
/// The single player panel; choosing a campaign opens the level menu.
/// </summary>
public class UISinglePlayer : ControllerBase
{
    public static event Action OnSelectCampaign;

    public void SelectCampaign()
    {
        OnSelectCampaign?.Invoke();
        MenuController.Instance?.SelectLevelMenu();
    }
}
