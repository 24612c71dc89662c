/*
 * Drives the single-player campaign through the menu commands and checks the per-level progress
 * held for campaign 0: a win completes a level and opens the next one, a loss leaves it opened,
 * the menu selects and starts levels, and rating values survive a save and a reload. Each test
 * begins with Play.Start, which gives a fresh preferences file, so no progress carries from one
 * test to the next. Play.Restart copies the preferences the first run saved, so the second run
 * reads back what the first one stored.
 */
using UnityEngine;
using Xunit;

public class CampaignTests
{
    /// <summary>
    /// Looks the level up again on every call, so after a restart it reads whatever the new run has
    /// loaded.
    /// </summary>
    static LevelProgressData Progress(int level)
    {
        return CampaignController.Instance.GetCampaignProgressData(0).GetLevel(level);
    }

    [Fact]
    public void WonLevelCompletesOpensTheNextAndANewRunLoadsIt()
    {
        Commands game = Match.StartCampaignLevel(Play.Start());
        Assert.Equal(1, LevelController.Instance.GetCurrentLevel().GetNumber());

        // Destroying every giant of the computer opponent ends the match as a win for the local
        // player, and that win is what marks level 1 completed.
        Match.Destroy(game, Match.Computer());

        Assert.Equal(ProgressState.Completed, Progress(1).GetState());
        Assert.Equal(ProgressState.Opened, Progress(2).GetState());
        Assert.Equal(ProgressState.Closed, Progress(3).GetState());
        Assert.True(UIGameStatistic.Instance.GetButtonNextLevel().gameObject.activeInHierarchy);

        // The new run starts from a copy of the saved preferences, so these checks see progress
        // that was persisted and then loaded, with the newly opened level 2 selected.
        game = Play.Restart();
        game.Run("wait 0.5");
        Assert.Equal(ProgressState.Completed, Progress(1).GetState());
        Assert.Equal(ProgressState.Opened, Progress(2).GetState());
        Assert.Equal(2, CampaignController.Instance.GetSelectedLevel().GetNumber());
    }

    [Fact]
    public void TheLevelMenuMakesTheSelectionCurrentAndStartsNoClosedLevel()
    {
        Commands game = Play.Start();
        game.Run("wait 0.5");
        game.Run("press UISinglePlayer.SelectCampaign");
        // In a fresh run only level 1 is opened, so this selects a closed level: it still becomes
        // current and its name shows, but the start button must leave the game not started.
        game.Run("press CampaignController.SelectNextLevel");

        Assert.Equal(2, LevelController.Instance.GetCurrentLevel().GetNumber());
        Assert.Contains("[txt_levelName] Level 2", Commands.Show());
        game.Run("click button_start");
        game.Run("wait 3");
        Assert.Equal(GameState.NotStarted, GameControllerBase.State);

        game.Run("press CampaignController.SelectPrevLevel");
        game.Run("click button_start");
        game.Run("wait 3");
        Assert.Equal(GameState.Started, GameControllerBase.State);
        Assert.Equal(1, LevelController.Instance.GetCurrentLevel().GetNumber());
    }

    [Fact]
    public void AfterAClosedLevelIsSeenTheQuickGamesLevelMenuStartsTheStandardLevel()
    {
        Commands game = Play.Start();
        game.Run("wait 0.5");
        game.Run("press UISinglePlayer.SelectCampaign");
        game.Run("press CampaignController.SelectNextLevel");
        // The menu is left while the closed level 2 is still current, and the quick game must
        // still set up the standard level instead of reusing it.
        game.Run("press MenuController.ReturnBack");

        Match.StartQuickGame(game);

        Assert.Equal(GameState.Started, GameControllerBase.State);
        Assert.Equal(LevelType.Standart, LevelController.Instance.GetCurrentLevel().GetLevelType());
    }

    [Fact]
    public void LostLevelIsPlayedButNotCompleted()
    {
        Commands game = Match.StartCampaignLevel(Play.Start());

        // The local player's own giants are destroyed, so the match is lost.
        Match.Destroy(game, PlayerController.Instance.GetLocalPlayer());

        Assert.Equal(ProgressState.Opened, Progress(1).GetState());
        Assert.Equal(ProgressState.Closed, Progress(2).GetState());
        Assert.Equal(1, CampaignController.Instance.GetLastPlayedLevel().GetNumber());
    }

    [Fact]
    public void RatingProgressIsReadBackUnderTheKeysItIsSavedUnder()
    {
        Commands game = Play.Start();
        game.Run("wait 0.5");
        // The rating is set in memory and saved directly, not through a finished match, so reading
        // it back after a restart checks only that saving and loading agree on their keys.
        Progress(2).SetRating(77);
        LocalPlayerData.SaveRatingProgress();

        game = Play.Restart();
        game.Run("wait 0.5");
        LocalPlayerData.LoadRatingProgress();

        Assert.Equal(77, Progress(2).GetRating());
    }
}
