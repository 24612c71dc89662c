using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level menu: the selected campaign level becomes the current one when the campaign is chosen
/// or the selection changes; the current level's name is shown, and the start button starts its
/// game unless it is a campaign level still closed.
/// </summary>
public class UILevel : ControllerBase
{
    [SerializeField] Button button_start;
    [SerializeField] Text txt_levelName;

    public static UILevel Instance { get; protected set; }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    /// <summary>
    /// A listener added here, not wired in the editor, so that AdsController can replace it.
    /// </summary>
    private void Start()
    {
        button_start.onClick.AddListener(() => GameControllerBase.Instance.StartGame());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    protected override void ConnectToEvents()
    {
        base.ConnectToEvents();
        MenuController.OnSelectLevelMenu += ShowCurrentLevel;
        UISinglePlayer.OnSelectCampaign += ShowSelectedLevel;
        if (CampaignController.Instance != null)
            CampaignController.Instance.OnSelectNewLevel += UpdateLevel;
    }

    protected override void DisconnectFromEvents()
    {
        base.DisconnectFromEvents();
        MenuController.OnSelectLevelMenu -= ShowCurrentLevel;
        UISinglePlayer.OnSelectCampaign -= ShowSelectedLevel;
        if (CampaignController.Instance != null)
            CampaignController.Instance.OnSelectNewLevel -= UpdateLevel;
    }

    public Button GetButtonStart()
    {
        return button_start;
    }

    private void ShowSelectedLevel()
    {
        UpdateLevel(CampaignController.Instance.GetSelectedLevel());
    }

    /// <summary>
    /// Only in the menu: a level selected as a game ends waits for the statistics' next-level button.
    /// </summary>
    private void UpdateLevel(LevelData level)
    {
        if (level == null || GameControllerBase.State != GameState.NotStarted)
            return;
        LevelController.Instance.NewSelectedCampaignLevel();
        ShowCurrentLevel();
    }

    private void ShowCurrentLevel()
    {
        LevelData level = LevelController.Instance.GetCurrentLevel();
        if (level == null || GameControllerBase.State != GameState.NotStarted)
            return;
        txt_levelName.text = level.GetName();
        ProgressState state = CampaignController.Instance.GetSelectedCampaignProgressData().GetLevelProgressState(level.GetNumber());
        button_start.interactable = state != ProgressState.Closed;
    }
}
