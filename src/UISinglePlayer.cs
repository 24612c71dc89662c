using System;

/// <summary>
/// The single player panel; choosing a campaign opens the level menu, and then tells of it.
/// </summary>
public class UISinglePlayer : ControllerBase
{
    public static event Action OnSelectCampaign;

    public void SelectCampaign()
    {
        MenuController.Instance?.SelectLevelMenu();
        OnSelectCampaign?.Invoke();
    }
}
