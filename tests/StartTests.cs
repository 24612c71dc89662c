/*
 * Checks what a fresh run sets up and keeps: the enabled subsystems, the saved data, the menu and
 * the menu's moving background. Tests drive the game with Commands. For persistence they compare
 * against a second run started by Play.Restart.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartEnablesSubsystemsLoadsSavedDataAndOpensTheMenu()
    {
        Commands game = Play.Start(() => PlayerPrefs.SetInt("ShowAD", 0));
        game.Run("wait 1");

        Assert.Empty(PlayerLoop.Exceptions);
        Assert.True(PhysicsController.Instance.IsEnabled);
        Assert.True(LevelController.Instance.IsEnabled);
        Assert.True(MenuController.Instance.IsEnabled);
        Assert.True(UIPanelController.Instance.IsEnabled);
        // At the menu, the player and map-touch controllers are expected to be off, while physics,
        // levels, menu and panels run.
        Assert.False(PlayerController.Instance.IsEnabled);
        Assert.False(MapTouchHandler.Instance.IsEnabled);
        Assert.False(LocalPlayerData.ShowAD);
        Assert.False(AdsController.Instance.IsEnabled);
        // The version label is the application version wrapped as "v ... alpha", and here that
        // shows as v 1.0 alpha.
        Assert.Equal("v " + Application.version + " alpha", UIMenu.Instance.txt_version.text);
        Assert.True(UIMenu.Instance.txt_version.gameObject.activeInHierarchy);
        Assert.Contains("[txt_version] v 1.0 alpha", Commands.Show());
    }

    [Fact]
    public void TheSelectedTeamIsSelectedAgainByANewRun()
    {
        Commands game = Play.Start();
        game.Run("wait 0.5");
        LocalPlayerData.SetSelectedTeam(TeamController.Instance.GetTeam(TeamClass.Blue));

        game = Play.Restart();
        game.Run("wait 0.5");

        Assert.Equal(TeamClass.Blue, LocalPlayerData.GetSelectedTeam().TeamClass);
    }

    [Fact]
    public void TheMenuBackgroundMovesUnderGravityAndGoesWhenALevelLoads()
    {
        Commands game = Play.Start();
        game.Run("wait 0.5");
        List<PhysicObject> background = PhysicsController.Instance.GetPhysicBodies().Select(b => b.Obj).ToList();
        PhysicObject giant = background.Single(o => o.Type == PlayObjectType.StarGiant);
        List<PhysicObject> stars = background.FindAll(o => o.Type == PlayObjectType.Star);
        // The distance from each background star to the giant is taken now, and each distance must
        // shrink after one second of gravity.
        List<float> before = stars.ConvertAll(s => (s.transform.position - giant.transform.position).magnitude);

        game.Run("wait 1");
        Assert.Equal(3, stars.Count);
        for (int i = 0; i < stars.Count; i++)
            Assert.True((stars[i].transform.position - giant.transform.position).magnitude < before[i]);

        game.Run("press MenuController.SelectSinglePlayerMenu");
        game.Run("press LevelController.NewStandartGameLevel");
        game.Run("press MenuController.SelectLevelMenu");
        game.Run("click button_start");
        game.Run("wait 0.5");
        // Unity's overloaded == reports destroyed objects as null, so every background object must
        // be gone once the level has started.
        Assert.All(background, o => Assert.True(o == null));
    }
}
