/*
 * Checks that settings, tips, the rate question and tuning values persist and take effect. Most
 * tests script UI presses with Commands and inspect the text that Commands.Show returns. The
 * persistence tests change values in one run, then call Play.Restart and assert on the fresh run,
 * so the values must reach prefs or files before the restart.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SettingsAreSavedAppliedAndKeptByANewRun()
    {
        Commands game = Play.Start();
        game.Run("wait 0.5");
        game.Run("press ApplicationController.OpenSettings");
        game.Run("click _toggleSound");
        game.Run("slide _sliderMusicVolume 30");
        // Switching to Russian changes the title text right away, which is checked once before the
        // restart and once after it.
        game.Run("press GameSettingsController.SetLanguage Russian");
        game.Run("press GameSettingsController.Save");
        game.Run("press MenuController.ReturnBack");
        Assert.Contains("[txt_title] Звёзды", Commands.Show());

        game = Play.Restart();
        game.Run("wait 0.5");

        Assert.False(GameSettingsController.Instance.SoundIsEnable());
        Assert.Equal(30, GameSettingsController.Instance.MusicVolume());
        Assert.Equal(GameLanguage.Russian, GameSettingsController.Instance.Language());
        Assert.Contains("[txt_title] Звёзды", Commands.Show());
    }

    [Fact]
    public void AnUnknownSavedLanguageFallsBackToTheSystemLanguage()
    {
        // The system language is set before start so the fallback resolves to Russian. The finally
        // restores English even if start throws, and the assert after it still holds because the
        // language was chosen during start.
        Application.systemLanguage = SystemLanguage.Russian;
        try
        {
            // This test treats the stored value 7 as a language the game does not know.
            Commands game = Play.Start(() => PlayerPrefs.SetInt("Language", 7));
            game.Run("wait 0.5");
        }
        finally { Application.systemLanguage = SystemLanguage.English; }

        Assert.Equal(GameLanguage.Russian, GameSettingsController.Instance.Language());
    }

    [Fact]
    public void APopupIsShownOnceAndNotAgain()
    {
        Commands game = Play.Start(() => PlayerPrefs.SetInt("Tips", 1));
        game.Run("wait 0.5");
        game.Run("press MenuController.SelectSinglePlayerMenu");
        game.Run("wait 0.5");
        Assert.Contains("[txt_popup] Destroy the opponent's star giants.", Commands.Show());
        // While the popup is open the game is paused at a time scale of 0, and closing it brings
        // the scale back to 1.
        Assert.Equal(0f, Time.timeScale);

        game.Run("click button_closePopup");
        // Leaving the single-player menu and entering it again shows that the popup does not come
        // back once it has been closed.
        game.Run("press MenuController.SelectMenu");
        game.Run("press MenuController.SelectSinglePlayerMenu");
        game.Run("wait 0.5");

        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("[txt_popup]", Commands.Show());
    }

    [Fact]
    public void TipsOffShowNoPopup()
    {
        Commands game = Play.Start(() => PlayerPrefs.SetInt("Tips", 1));
        game.Run("wait 0.5");
        game.Run("press ApplicationController.OpenSettings");
        // Tips are on from the start callback, so this click turns them off before the menu that
        // would otherwise show the popup.
        game.Run("click _toggleTips");
        game.Run("press MenuController.SelectSinglePlayerMenu");
        game.Run("wait 0.5");

        Assert.DoesNotContain("[txt_popup]", Commands.Show());
    }

    [Fact]
    public void TheRateAnswerIsKeptAndTheQuestionNotAskedAgain()
    {
        Commands game = Play.Start();
        game.Run("wait 0.5");
        Assert.Contains("[txt_rateApp]", Commands.Show());

        // Answering yes hides the question at once and stores IsRatedApp, so the next run does not
        // ask again.
        game.Run("click button_rateYes");
        Assert.DoesNotContain("[txt_rateApp]", Commands.Show());
        game = Play.Restart();
        game.Run("wait 0.5");

        Assert.True(LocalPlayerData.IsRatedApp);
        Assert.DoesNotContain("[txt_rateApp]", Commands.Show());
    }

    [Fact]
    public void PhysicsAndDamageTuningRoundTripThroughStreamingAssets()
    {
        Commands game = Play.Start();
        game.Run("wait 0.5");
        PhysicsController.gravityFactor = 2.5f;
        DamageController.damageRate = 4.5f;
        // The tuning values are static fields. The finally deletes the written XML files and
        // resets gravity to 1 and damage to 3.2, so other tests do not run on the changed values.
        try
        {
            game.Run("press PhysicsConfig.Save");
            game.Run("press DamageConfig.Save");
            // Writing the baseline values over the fields first proves that Load reads 2.5 and 4.5
            // back from the files, rather than the fields simply keeping them.
            PhysicsController.gravityFactor = 1f;
            DamageController.damageRate = 3.2f;

            game.Run("press PhysicsConfig.Load");
            game.Run("press DamageConfig.Load");

            Assert.Equal(2.5f, PhysicsController.gravityFactor);
            Assert.Equal(4.5f, DamageController.damageRate);
        }
        finally
        {
            File.Delete(Path.Combine(Application.streamingAssetsPath, "gravityConfig.xml"));
            File.Delete(Path.Combine(Application.streamingAssetsPath, "damageConfig.xml"));
            PhysicsController.gravityFactor = 1f;
            DamageController.damageRate = 3.2f;
        }
    }
}
