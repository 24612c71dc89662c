/*
 * Covers purchases, ads and Google Play Games reporting through scripted runs. The purchase store
 * is a delegate on PurchaseController that a test can swap. Sign-in is controlled by the
 * GPG_LOCAL_USER environment variable while start runs, which SignedIn wraps. Tests read and
 * preset the platform's Achievements and Scores maps directly to check what the game reported.
 */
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

        // While the store rejects purchases, buying leaves the product unpurchased and ads on, and
        // the shop still lists the price of 149.
        game.Run("press UIShop.Buy no_ads");
        Assert.Equal(ProductState.NotPurchased, noAds.GetState());
        Assert.True(LocalPlayerData.ShowAD);
        Assert.Contains("No ads 149 NotPurchased", Commands.Show());

        // The store accepts only this one purchase. The finally puts back the rejecting store, so
        // later tests see failed purchases again.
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
        // A chance of 100 forces the interstitial on the restart click. The counter then proves
        // the game starts only once, after the ad has finished.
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
        // Each setting gets 200 calls. At a chance of 100 every call shows, while at 0 the check
        // still tolerates up to 10 shows, which is 5 percent.
        for (int i = 0; i < 200; i++) if (AdsController.Instance.ShowInterstitialOnClick()) shown++;
        Assert.Equal(200, shown);
        Scene.Set(AdsController.Instance, "_showInterstitialOnClickChance", 0f);
        shown = 0;
        for (int i = 0; i < 200; i++) if (AdsController.Instance.ShowInterstitialOnClick()) shown++;
        Assert.InRange(shown, 0, 10);
    }

    [Fact]
    public void EachWinAgainstOneEasyComputerAddsItsAchievementStep()
    {
        Commands game = SignedIn(Match.StartQuickGame);
        PlayGamesPlatform.Instance.Achievements.Clear();

        Match.Destroy(game, Match.Computer());
        // One win against the computer gives 50 toward the beginner achievement, and a second win
        // after the restart reaches 100.
        Assert.Equal(50.0, PlayGamesPlatform.Instance.Achievements["achievement_first_blood_beginner"]);
        game.Run("press GameControllerBase.RestartGame");
        game.Run("wait 3");
        Match.Destroy(game, Match.Computer());

        Assert.Equal(100.0, PlayGamesPlatform.Instance.Achievements["achievement_first_blood_beginner"]);
    }

    /// <summary>
    /// Sets the signed-in user to Alice only while start runs and clears it afterwards, even if
    /// start throws. This means sign-in is picked up at start and later tests run signed out.
    /// </summary>
    static Commands SignedIn(System.Func<Commands> start)
    {
        System.Environment.SetEnvironmentVariable("GPG_LOCAL_USER", "Alice");
        try { return start(); }
        finally { System.Environment.SetEnvironmentVariable("GPG_LOCAL_USER", null); }
    }

    [Fact]
    public void NoAchievementOutsideTheStandardGame()
    {
        Commands game = SignedIn(() => Match.StartCampaignLevel(Play.Start()));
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
    public void ANewRatingRecordIsReportedAndShowsThePlaceOnTheLeaderboard()
    {
        Commands game = SignedIn(() => Match.StartCampaignLevel(Play.Start()));
        // Bob's 150 and Carol's 60 are preset. Alice's new record of 100 ranks between them, so
        // the place shown is 2.
        PlayGamesPlatform.Instance.Scores["rating"] = new System.Collections.Generic.Dictionary<string, long> { { "Bob", 150 }, { "Carol", 60 } };

        Match.Destroy(game, Match.Computer());

        Assert.Equal(100, PlayGamesPlatform.Instance.Scores["rating"]["Alice"]);
        Assert.Contains("[txt_arenaPosition] 2", Commands.Show());
    }
}
