/*
 * Drives campaign matches through the Commands script runner and checks how they end: the rating
 * from spent energy, how it is saved to the level, the player data and the prefs file, and what a
 * defeat offers. Each test starts the game with Play.Start and enters a campaign level through
 * Match. It then ends the match by destroying one side with Match.Destroy, so assertions after
 * that call see the state after the match.
 */
using UnityEngine;
using Xunit;

public class RatingGameTests
{
    [Fact]
    public void RatingIsTheRewardLessTheEnergyUsedAndAWinBeatingItIsARecord()
    {
        Commands game = Match.StartCampaignLevel(Play.Start());
        RatingGameController rating = (RatingGameController)GameControllerBase.Instance;
        int before = PlayerController.Instance.GetLocalPlayer().GetEnergy();

        game.Run("press OrbitsAutoLauncher.TryLaunchNewOrbitObjectLocal");

        // Launching one orbit object spends 10 energy. With the 90 expected below, the rule in the
        // test name gives a level reward of 100, since 100 - 10 = 90.
        Assert.Equal(10, rating.GetUsedEnergy());
        Assert.Contains("[txt_usedEnergy] 10", Commands.Show());
        Assert.Equal(90, rating.CalculateRating());
        // Destroying the computer wins the match. After that the rating of 90 is expected on
        // campaign 0, level 1, in the local player data, and flagged as a new record.
        Match.Destroy(game, Match.Computer());
        LevelProgressData level = CampaignController.Instance.GetCampaignProgressData(0).GetLevel(1);
        Assert.Equal(90, level.GetRating());
        Assert.Equal(90, LocalPlayerData.GetRating());
        Assert.True(StatisticController.Instance.GetStatistic(PlayerController.Instance.GetLocalPlayer()).IsNewRecord());
        // Already on disk, as the app may be killed before another save.
        Assert.Contains("Campaign_0_1_rating\t90", System.IO.File.ReadAllLines(System.Environment.GetEnvironmentVariable("PLAYERPREFS_PATH")));
    }

    [Fact]
    public void AfterADefeatARewardedVideoContinuesTheMatch()
    {
        Commands game = Match.StartCampaignLevel(Play.Start());

        Match.Destroy(game, PlayerController.Instance.GetLocalPlayer());
        Assert.True(UIPanelController.Instance.questionPanel.gameObject.activeInHierarchy);
        // Yes accepts the video. The half-second wait lets the continue take effect before the
        // local player is expected back with a single star giant.
        game.Run("click button_yes");
        game.Run("wait 0.5");

        Player local = PlayerController.Instance.GetLocalPlayer();
        Assert.Equal(GameState.Started, GameControllerBase.State);
        Assert.Equal(PlayerState.WaitForPlay, local.GetState());
        Assert.Single(local.GetObjectsList(PlayObjectType.StarGiant));
        Assert.True(CameraController.Instance.GetMainCamera().isActiveAndEnabled);
    }

    [Fact]
    public void WithAdsOffADefeatEndsTheMatchWithoutTheQuestion()
    {
        // ShowAD is set to 0 through the start callback, so the defeat must end the match directly
        // with the Defeat result.
        Commands game = Match.StartCampaignLevel(Play.Start(() => PlayerPrefs.SetInt("ShowAD", 0)));

        Match.Destroy(game, PlayerController.Instance.GetLocalPlayer());

        Assert.False(UIPanelController.Instance.questionPanel.gameObject.activeInHierarchy);
        Assert.Equal(GameState.Ended, GameControllerBase.State);
        Assert.Contains("[txt_result] Defeat", Commands.Show());
    }

    [Fact]
    public void RefusingTheVideoRestartsTheMatch()
    {
        Commands game = Match.StartCampaignLevel(Play.Start());
        Player computer = Match.Computer();

        Match.Destroy(game, PlayerController.Instance.GetLocalPlayer());
        game.Run("click button_no");
        // Three seconds cover the restart. Afterwards the same two players exist again, and the
        // local one has a single star giant.
        game.Run("wait 3");

        Assert.Equal(GameState.Started, GameControllerBase.State);
        Assert.Equal(2, PlayerController.Instance.GetPlayersList().Count);
        Assert.Single(PlayerController.Instance.GetLocalPlayer().GetObjectsList(PlayObjectType.StarGiant));
    }
}
