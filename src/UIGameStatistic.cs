/*
 * Fills the end-of-game statistics screen. Win or defeat events set the coloured result title. The
 * local player's computed statistics fill the counters, time, score and rating. The start of a
 * level rewires the exit, spectator and restart buttons to that level's game. A rise on the arena
 * shows the new position, and opening a new campaign level reveals a next-level button. Static
 * callbacks reach the live screen through Instance.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UIGameStatistic : ControllerBase
{
	/// <summary>
	/// Colour applied to every statistic value but not to the localized labels in front of them.
	/// </summary>
	[SerializeField] Color valueColor = Color.cyan;

	//result
	[SerializeField] Text txt_result;

	//statistic
	[SerializeField] Text txt_dwarfsCreated;
	[SerializeField] Text txt_giantsCreated;
	[SerializeField] Text txt_holesCreated;

	[SerializeField] Text txt_dwarfsDestroyed;
	[SerializeField] Text txt_giantsDestroyed;

	[SerializeField] Text txt_totalTakeDamage;
	[SerializeField] Text txt_totalTakeAbsorb;
	[SerializeField] Text txt_totalUsedEnergy;
	[SerializeField] Text txt_totalTime;
	[SerializeField] Text txt_totalScore;

	[SerializeField] Button button_exitToMenu;
	[SerializeField] Button button_spectatorMode;
	[SerializeField] Button button_restart;

	[SerializeField] GameObject ratingPanel;
	[SerializeField] Text txt_rating;
	[SerializeField] Text txt_arenaPosition;
	[SerializeField] GameObject newRecordObj;
	[SerializeField] GameObject newArenaPositionObj;

	[SerializeField] Button button_nextLevel;
	[SerializeField] Button button_showFinishGame;
	#region Localization
	[SerializeField] LocalizedString str_win;
	[SerializeField] LocalizedString str_defeat;
	[SerializeField] LocalizedString str_endGame;
	[SerializeField] LocalizedString str_takedamage;
	[SerializeField] LocalizedString str_absorbedMass;
	[SerializeField] LocalizedString str_usedEnergy;
	[SerializeField] LocalizedString str_playTime;
	[SerializeField] LocalizedString str_totalScore;
	#endregion
	#region Instance
	public static UIGameStatistic Instance { get; protected set; }
	#endregion

	public Button GetButtonRestart() { return button_restart; }
	public Button GetButtonNextLevel() { return button_nextLevel; }

	#region Overriden
	protected override void Awake ()
	{
		base.Awake ();
		Instance = this;
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		Instance = null;
	}

	protected override void ConnectToEvents ()
	{
		GameControllerBase.OnLocalPlayerWin += SetResultToWin;
		GameControllerBase.OnLocalPlayerDefeat += SetResultToDefeat;
		StatisticController.OnLocalPlayerStatisticCalculated += UpdateStatistic;
		LevelController.OnNewGameLevelStarted += UpdateButtons;
		GPSController.OnPlayerUpPositionOnArena += Show_panelNewArenaPos;
		// The next-level hookup happens only if a campaign controller exists when events connect,
		// and the disconnect side checks the same way.
		if(CampaignController.Instance != null){
			CampaignController.OnOpenNewLevel += OnShowButton_nextLevel;
		}

	}

	protected override void DisconnectFromEvents ()
	{
		GameControllerBase.OnLocalPlayerWin -= SetResultToWin;
		GameControllerBase.OnLocalPlayerDefeat -= SetResultToDefeat;
		StatisticController.OnLocalPlayerStatisticCalculated -= UpdateStatistic;
		LevelController.OnNewGameLevelStarted -= UpdateButtons;
		GPSController.OnPlayerUpPositionOnArena -= Show_panelNewArenaPos;
		if(CampaignController.Instance != null){
			CampaignController.OnOpenNewLevel -= OnShowButton_nextLevel;
		}
	}
	#endregion

	void Start(){
		
	}

	public void Show_panelNewArenaPos(int pos){
		txt_arenaPosition.text = pos.ToString();
		newArenaPositionObj.SetActive(true);
	}

	/// <summary>
	/// Like a static callback, this field delegate goes through Instance, and it is one object so
	/// adding and removing it match.
	/// </summary>
	Action OnShowButton_nextLevel = delegate(){
		if(UIGameStatistic.Instance == null){ return; }
		else{
			UIGameStatistic.Instance.ShowButton_nextLevel(true);
		}
	};

	public void ShowButton_nextLevel(bool show){
		Debug.Log("ShowButton_nextLevel");
		// Listeners are cleared first so repeated calls don't pile up handlers. On click,
		// listeners run in the order added, so the next campaign level is selected before the game
		// restarts.
		button_nextLevel.onClick.RemoveAllListeners();
		button_nextLevel.onClick.AddListener(() => {
			LevelController.Instance.NewSelectedCampaignLevel();});
		button_nextLevel.onClick.AddListener(() => {GameControllerBase.Instance.RestartGame();});
		button_nextLevel.gameObject.SetActive(show);
	}

	public void UpdateButtons()
	{
		// With no current level it returns early and leaves the buttons as they were.
		LevelData level = LevelController.Instance.GetCurrentLevel();
		if (level == null) { return; }
		GameControllerBase game = level.Game();
		// The next-level button stays hidden at each level start until a new campaign level opens.
		button_nextLevel.gameObject.SetActive(false);

		// Clearing old listeners keeps each button bound only to the current level's game, not to
		// earlier ones.
		button_exitToMenu.onClick.RemoveAllListeners();
		button_spectatorMode.onClick.RemoveAllListeners();
		button_restart.onClick.RemoveAllListeners();

		button_exitToMenu.onClick.AddListener(game.ExitToMenu);
		button_spectatorMode.onClick.AddListener(() => 
			{ 
				// Spectating switches the game to the 3D view mode and goes back to the game
				// panel.
				game.SetViewMode(GameViewMode.View3D);
				UIPanelController.Instance.OpenGame();
			});
		button_restart.onClick.AddListener(game.RestartGame);
	}

	public void SetResultToWin(){
		if (txt_result == null) { return; }
		string result;
		Color color;
		// The title is cyan in rating games and green for a win in any other game.
		if(GameControllerBase.Instance.GetType() == typeof(RatingGameController)){
			result = str_win.GetText();
			color = Color.cyan;

		}
		else{
			result = str_win.GetText();
			color = Color.green;
		}
		txt_result.text = result;
		txt_result.color = color;

	}

	public void SetResultToDefeat(){
		if (txt_result == null) { return; }
		string result;
		Color color;
		// Rating games again use cyan; other games show defeat in red.
		if(GameControllerBase.Instance.GetType() == typeof(RatingGameController)){
			result = str_defeat.GetText();
			color = Color.cyan;

		}
		else{
			result = str_defeat.GetText();
			color = Color.red;
		}
		txt_result.text = result;
		txt_result.color = color;
	}

	public void EnableUsedEnergyPanel(bool enable){
		ratingPanel.SetActive(enable);
	}

	public void UpdateStatistic(PlayerStatistic statistic){
		// The rating panel shows only for rating games. The check compares the exact type, so a
		// subclass of RatingGameController does not count.
		bool is_RatingGame = GameControllerBase.Instance.GetType() == typeof(RatingGameController);
		txt_dwarfsCreated.text = statistic.dwarfsCreated.ToString().SetStringColor(valueColor);
		txt_giantsCreated.text = statistic.giantsCreated.ToString().SetStringColor(valueColor);
		txt_holesCreated.text = statistic.holesCreated.ToString().SetStringColor(valueColor);
		txt_dwarfsDestroyed.text = statistic.dwarfsDestroyed.ToString().SetStringColor(valueColor);
		txt_giantsDestroyed.text = statistic.giantsDestroyed.ToString().SetStringColor(valueColor);
		txt_totalTakeDamage.text = str_takedamage.GetText() + ": " + statistic.totalTakeDamage.ToString().SetStringColor(valueColor);
		txt_totalTakeAbsorb.text = str_absorbedMass.GetText() + ": " + statistic.totalTakeAbsorb.ToString().SetStringColor(valueColor);
		txt_totalUsedEnergy.text = str_usedEnergy.GetText() + ": " + statistic.totalUsedEnergy.ToString().SetStringColor(valueColor);
		TimeSpan timeSpan = TimeSpan.FromSeconds(statistic.totalTime);
		// Whole minutes and seconds, so 3725 seconds shows "62:05".
		string time = string.Format("{0:D2}:{1:D2}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
		txt_totalTime.text = str_playTime.GetText() + ": " + time.SetStringColor(valueColor);
		txt_totalScore.text = str_totalScore.GetText() + ": " + statistic.totalScore.ToString().SetStringColor(valueColor);
		txt_rating.text = statistic.GetRating().ToString();
		EnableUsedEnergyPanel(is_RatingGame);
		newRecordObj.SetActive(statistic.IsNewRecord());
	}
}
