using GooglePlayGames;
using UnityEngine;
using Xunit;

public class ShopAdsAchievementTests
{
    [Fact]
    public void AnUnpaidPurchaseChangesNothingAndAPaidNoAdsPurchaseTurnsAdsOff()
    {
        Commands game = Play.Start();
        game.Run("wait 0.5");
        game.Run("press MenuController.SelectShop");
        ShopProductData noAds = PurchaseController.Instance.GetProducts().Find(p => p.GetKey() == "no_ads");

        game.Run("press UIShop.Buy no_ads");
        Assert.Equal(ProductState.NotPurchased, noAds.GetState());
        Assert.True(LocalPlayerData.ShowAD);
        Assert.Contains("No ads 149 NotPurchased", Commands.Show());

        PurchaseController.Store = product => true;
        try { game.Run("press UIShop.Buy no_ads"); }
        finally { PurchaseController.Store = product => false; }
        Assert.Equal(ProductState.Purchased, noAds.GetState());
        game = Play.Restart();
        game.Run("wait 0.5");
        Assert.False(LocalPlayerData.ShowAD);
        Assert.False(AdsController.Instance.IsEnabled);
    }

    [Fact]
    public void TheRestartRunsAfterTheInterstitialCloses()
    {
        Commands game = Match.StartQuickGame();
        Scene.Set(AdsController.Instance, "_showInterstitialOnClickChance", 100f);
        int starts = 0;
        System.Action onStart = () => starts++;
        GameControllerBase.OnGameStarted += onStart;

        game.Run("click button_restart");
        game.Run("wait 3");
        GameControllerBase.OnGameStarted -= onStart;

        Assert.True(AdsManager.Instance.InterstitialIsFinished);
        Assert.Equal(1, starts);
        Assert.Equal(GameState.Started, GameControllerBase.State);
    }

    [Fact]
    public void InterstitialChanceOfAHundredAlwaysShowsAndOfZeroAlmostNever()
    {
        Play.Start().Run("wait 0.5");
        int shown = 0;
        Scene.Set(AdsController.Instance, "_showInterstitialOnClickChance", 100f);
        for (int i = 0; i < 200; i++) if (AdsController.Instance.ShowInterstitialOnClick()) shown++;
        Assert.Equal(200, shown);
        Scene.Set(AdsController.Instance, "_showInterstitialOnClickChance", 0f);
        shown = 0;
        for (int i = 0; i < 200; i++) if (AdsController.Instance.ShowInterstitialOnClick()) shown++;
        Assert.InRange(shown, 0, 10);
    }

    [Fact]
    public void AWinAgainstOneEasyComputerReportsItsAchievement()
    {
        System.Environment.SetEnvironmentVariable("GPG_LOCAL_USER", "Alice");
        Commands game = Match.StartQuickGame();
        System.Environment.SetEnvironmentVariable("GPG_LOCAL_USER", null);
        PlayGamesPlatform.Instance.Achievements.Clear();

        Match.Destroy(game, Match.Computer());

        Assert.Equal(50.0, PlayGamesPlatform.Instance.Achievements["achievement_first_blood_beginner"]);
    }

    [Fact]
    public void NoAchievementOutsideTheStandardGame()
    {
        System.Environment.SetEnvironmentVariable("GPG_LOCAL_USER", "Alice");
        Commands game = Match.StartCampaignLevel(Play.Start());
        System.Environment.SetEnvironmentVariable("GPG_LOCAL_USER", null);
        PlayGamesPlatform.Instance.Achievements.Clear();

        Match.Destroy(game, Match.Computer());

        Assert.Empty(PlayGamesPlatform.Instance.Achievements);
    }

    [Fact]
    public void ProgressStepIsAShareOfTheAchievementsItIsMainFor()
    {
        Play.Start().Run("wait 0.5");
        AchievementController achievements = AchievementController.Instance;

        Assert.Equal(50, achievements.GetAchievementProgressUp(achievements.GetAchievementData("First Blood - BEGINNER")));
        Assert.Equal(100, achievements.GetAchievementProgressUp(achievements.GetAchievementData("First Blood - MASTER")));
        Assert.Equal(100, achievements.GetAchievementProgressUp(achievements.GetAchievementData("Conqueror")));
    }

    [Fact]
    public void ANewRatingRecordIsReportedAndRaisesTheArenaPlace()
    {
        System.Environment.SetEnvironmentVariable("GPG_LOCAL_USER", "Alice");
        Commands game = Match.StartCampaignLevel(Play.Start());
        System.Environment.SetEnvironmentVariable("GPG_LOCAL_USER", null);
        int place = 0;
        System.Action<int> onUp = p => place = p;
        GPSController.OnPlayerUpPositionOnArena += onUp;

        Match.Destroy(game, Match.Computer());
        GPSController.OnPlayerUpPositionOnArena -= onUp;

        Assert.Equal(100, place);
        Assert.Equal(100, PlayGamesPlatform.Instance.Scores["rating"]);
    }
}
