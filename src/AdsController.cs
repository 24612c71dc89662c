/*
 * Ties ads into the game flow through AdsManager. Enabling the controller enables ads, and
 * connecting it shows a banner and subscribes to menu, level and game events. When a level is
 * created or started, the start, restart and next-level buttons are rewired so a click first rolls
 * for an interstitial and restarts the game once the ad finishes or fails. A question prompt
 * offers a rewarded ad to continue a rating game. Two coroutines poll AdsManager flags each frame
 * to run the follow-up action.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class AdsController : ControllerBase
{

    [Range (0f, 100f)]
    [SerializeField]
    private float _showInterstitialOnClickChance = 50f;

    [SerializeField]
    private string _rewardedStartGameQuestion;

    public static AdsController Instance { get; protected set; }

    /// <summary>
    /// Random.Range with ints excludes 100, so the roll runs from 0 to 99. A chance of 50 passes 51
    /// times in 100, 100 always passes, and 0 still passes once in 100.
    /// </summary>
    public bool ShowInterstitialOnClick(){
        return UnityEngine.Random.Range(0, 100) <= _showInterstitialOnClickChance;
    }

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
        if (AdsManager.Instance != null)
            AdsManager.Instance.EnableADS();
        base.EnableController();
    }

    public override void DisableController()
    {
        if (AdsManager.Instance != null)
            AdsManager.Instance.DisableADS();
        base.DisableController();
    }

    protected override void ConnectToEvents()
    {
        Debug.Log("ConnectToEvents");
        if (AdsManager.Instance != null)
            AdsManager.Instance.ShowTopBanner();
        MenuController.OnSelectMultiPlayer += TryToShowInterstitial;
        ApplicationController.OnSelectQuestion += UpdateQuestionPanelForContinueRatingGame;

        LevelController.OnNewGameLevelCreated += UpdateLevelButtons;
        LevelController.OnNewGameLevelStarted += UpdateGameButtons;
        LevelController.OnNewGameLevelStarted += UpdateStatisticButtons;
        // The banner handlers are subscribed only if AdsManager exists at connect time;
        // DisconnectFromEvents repeats the same check.
        if (AdsManager.Instance != null){
            LevelController.OnNewGameLevelStarted += AdsManager.Instance.ShowBottomBanner;
            GameControllerBase.OnGameEnded += AdsManager.Instance.ShowTopBanner;
        }


        base.ConnectToEvents();
    }

    protected override void DisconnectFromEvents()
    {
        if (AdsManager.Instance != null)
            AdsManager.Instance.HideBanner();

        MenuController.OnSelectMultiPlayer -= TryToShowInterstitial;
        ApplicationController.OnSelectQuestion -= UpdateQuestionPanelForContinueRatingGame;

        LevelController.OnNewGameLevelCreated -= UpdateLevelButtons;
        LevelController.OnNewGameLevelStarted -= UpdateGameButtons;
        LevelController.OnNewGameLevelStarted -= UpdateStatisticButtons;
        if (AdsManager.Instance != null){
            LevelController.OnNewGameLevelStarted -= AdsManager.Instance.ShowBottomBanner;
            GameControllerBase.OnGameEnded -= AdsManager.Instance.ShowTopBanner;
        }

        base.DisconnectFromEvents();
    }

    /// <summary>
    /// Yes shows the rewarded ad and starts waiting for its result; No restarts the game. Listeners
    /// are cleared first so repeated prompts do not stack handlers.
    /// </summary>
    private void UpdateQuestionPanelForContinueRatingGame(){
        if (UIPanelController.Instance == null)
            return;
        UIQuestionPanel panel = UIPanelController.Instance.questionPanel;
        if (panel == null)
            return;
        panel.UpdateQuestion(_rewardedStartGameQuestion);
        panel.UpdateButtonYes(true, "Да", true);
        panel.UpdateButtonNo(true, "Нет", true);
        panel.GetButtonYes().onClick.RemoveAllListeners();
        panel.GetButtonYes().onClick.AddListener(AdsManager.Instance.ShowRewarded);
        panel.GetButtonYes().onClick.AddListener(StartWaitForRewardedWillFinished);

        panel.GetButtonNo().onClick.RemoveAllListeners();
        if (GameControllerBase.Instance != null)
            panel.GetButtonNo().onClick.AddListener(GameControllerBase.Instance.RestartGame);
    }

    private void UpdateLevelButtons(){
        // For players with a rating of 1 or less, the start button keeps its existing listeners.
        if (LocalPlayerData.GetRating() <= 1)
            return;

        LevelData currentLevel = LevelController.Instance.GetCurrentLevel();
        if (currentLevel == null)
            return;
        // Every listener of the start button is replaced, so a restart only happens through the
        // interstitial roll.
        UILevel.Instance.GetButtonStart().onClick.RemoveAllListeners();
        UILevel.Instance.GetButtonStart().onClick.AddListener(delegate 
        {
            TryToShowInterstitial(delegate
            {
                GameControllerBase.Instance.RestartGame();
            });
        });
    }

    private void UpdateGameButtons()
    {
        LevelData currentLevel = LevelController.Instance.GetCurrentLevel();
        if (currentLevel == null)
            return;
        UIGame.Instance.GetButtonRestart().onClick.RemoveAllListeners();
        UIGame.Instance.GetButtonRestart().onClick.AddListener(delegate
        {
            TryToShowInterstitial(delegate
            {
                GameControllerBase.Instance.RestartGame();
            });
        });
    }

    private void UpdateStatisticButtons()
    {
        LevelData currentLevel = LevelController.Instance.GetCurrentLevel();
        if (currentLevel == null)
            return;

        UIGameStatistic.Instance.GetButtonRestart().onClick.RemoveAllListeners();
        UIGameStatistic.Instance.GetButtonRestart().onClick.AddListener(delegate
        {
            TryToShowInterstitial(delegate
            {
                GameControllerBase.Instance.RestartGame();
            });
        });


        // Existing listeners on this button are not cleared first, so each level start adds this
        // one next to them.
        UIGameStatistic.Instance.GetButtonNextLevel().onClick.AddListener(delegate
        {
            TryToShowInterstitial(delegate
            {
                GameControllerBase.Instance.RestartGame();
            });
        });
    }

    /// <summary>
    /// A passing roll shows the interstitial and defers action until the ad finishes or fails to
    /// load; otherwise action runs at once. A null action is skipped.
    /// </summary>
    void TryToShowInterstitial(Action action){
        Debug.Log("TryToShowInterstitial");
        if (ShowInterstitialOnClick()){
            Debug.Log("ShowInterstitial");
            AdsManager.Instance.ShowInterstitial(false);
            StartWaitForInterstitialWillFinished(action);
        }
        else if (action != null) action();
    }

    /// <summary>
    /// Makes the same roll without a follow-up; it handles the multiplayer menu selection.
    /// </summary>
    void TryToShowInterstitial(){
        Debug.Log("TryToShowInterstitial");
        if (ShowInterstitialOnClick())
        {
            Debug.Log("ShowInterstitial");
            AdsManager.Instance.ShowInterstitial(false);
        }

    }

    void StartWaitForRewardedWillFinished()
    {
        StartCoroutine(RewardedFinishedWaitTimer());
    }

    void StartWaitForInterstitialWillFinished(Action action){
        StartCoroutine(InterstitialFinishWaitTimer(action));
    }

    /// <summary>
    /// Polls every frame until the rewarded ad finishes or fails to load, then re-enables sound.
    /// The cast requires the current game controller to be a RatingGameController; a finished ad
    /// continues the game and a failed one restarts it.
    /// </summary>
    IEnumerator RewardedFinishedWaitTimer()
    {
        while (!AdsManager.Instance.RewardedIsFinished && !AdsManager.Instance.RewardedIsFailedToLoad)
        {
            yield return null;
        }
        SoundController.Instance.EnableController();
        RatingGameController game = (RatingGameController)GameControllerBase.Instance;
        if (AdsManager.Instance.RewardedIsFinished)
            game.ContinueGame();
        else
            game.RestartGame();
        yield return null;
    }

    /// <summary>
    /// Polls every frame until the interstitial finishes or fails to load, then runs action.
    /// </summary>
    IEnumerator InterstitialFinishWaitTimer(Action action)
    {
        while (!AdsManager.Instance.InterstitialIsFinished && !AdsManager.Instance.InterstitialIsFailedToLoad)
        {
            yield return null;
        }
        if (action != null)
            action();
        yield return null;
    }

}
