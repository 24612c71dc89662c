/*
 * Plays single-player quick games against the computer and checks the match rules end to end. The
 * checks cover a match ending with a result and statistics, the timing of energy production, and
 * how launches are counted. They also cover the match controls and camera targets, drag aiming,
 * victory and defeat, and the level set-up of map size, slots, teams and spawn points. Most tests
 * start through Match.StartQuickGame, which presses the same menu buttons a player would. They
 * then drive the game with press, click, drag and wait commands, or call controllers directly.
 * Results are read from controller state, from counters hooked to events, and from the text that
 * Commands.Show prints.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuickGameTests
{
    [Fact]
    public void MatchAgainstTheComputerEndsInWinOrDefeatWithStatistics()
    {
        Commands game = Match.StartQuickGame();
        Assert.Equal(GameState.Started, GameControllerBase.State);
        Assert.Equal(2, PlayerController.Instance.GetPlayersList().Count);

        // Up to thirty waits of ten seconds give the match at most 300 seconds of game time to
        // end, and the loop stops as soon as it has ended.
        for (int i = 0; i < 30 && GameControllerBase.State != GameState.Ended; i++)
            game.Run("wait 10");

        Assert.Equal(GameState.Ended, GameControllerBase.State);
        Player local = PlayerController.Instance.GetLocalPlayer();
        Assert.Contains(local.GetState(), new[] { PlayerState.Win, PlayerState.Defeat });
        string result = local.GetState() == PlayerState.Win ? "Victory" : "Defeat";
        Assert.Contains("[txt_result] " + result, Commands.Show());
        Assert.Contains("[txt_totalTime] Time:", Commands.Show());
        // The exceptions caught in the player loop are joined into the failure message, so a
        // failing run shows what threw.
        Assert.True(PlayerLoop.Exceptions.Count == 0, string.Join("\n", PlayerLoop.Exceptions));
    }

    [Fact]
    public void AGiantMakesEnergyOnceInEachOfItsProductionPeriods()
    {
        Commands game = Match.StartQuickGame();
        // Only events from the first giant's own generator are counted, because the handler is
        // called for other generators as well.
        EnergyGenerator generator = PlayerController.Instance.GetLocalPlayer().GetObjectsList(PlayObjectType.StarGiant)[0].GetComponent<EnergyGenerator>();
        int generated = 0;
        EnergyController.Instance.OnGenerateEnergy += gen => { if (gen == generator) generated++; };

        game.Run("wait 6");

        // The field is used as seconds per production: six seconds divided by it, both as
        // integers, gives the expected count, so 2 expects 3 events; a fractional value is
        // truncated before the division.
        Assert.Equal(6 / (int)generator.energyProductionFrequency, generated);
    }

    [Fact]
    public void StatisticsCountTheLaunchesTheEnergyAndAGiantDestroyedByASplittingHit()
    {
        Commands game = Match.StartQuickGame();
        Player local = PlayerController.Instance.GetLocalPlayer();
        int launched = 0, spent = 0;
        // Counts every creation event and adds up the energy each one cost, for comparison with
        // the statistics afterwards.
        EnergyController.Instance.OnCreateNewObject += (obj, energy) => { launched++; spent += energy; };
        for (int i = 0; i < 3; i++)
            game.Run("press OrbitsAutoLauncher.TryLaunchNewOrbitObjectLocal");

        // Its mass left is all split off by the hit: the hit's sender kills it.
        PhysicObject giant = Match.Computer().GetObjectsList(PlayObjectType.StarGiant)[0];
        giant.Body.Mass = 60f;
        // A local-team star of mass 100 is spawned 14 units to the left of the giant and pushed to
        // the right, so it hits during the three-second wait.
        PhysicObject star = Spawner.SpawnPhysicObject(PlayObjectType.Star, local.GetTeam(), giant.transform.position - new Vector3(14f, 0f, 0f), 100f, false);
        star.Body.SetForce(new Vector2(7f, 0f));
        game.Run("wait 3");

        PlayerStatistic stat = StatisticController.Instance.GetStatistic(local);
        Assert.Equal(PlayerState.Win, local.GetState());
        // Exactly three creation events means the spawned star raised none, since only the
        // launches went through the energy path.
        Assert.Equal(3, launched);
        Assert.Equal(spent, stat.totalUsedEnergy);
        Assert.Equal(launched + 1, stat.dwarfsCreated);
        Assert.Equal(1, stat.giantsDestroyed);
        // The show text wraps the count in a colour tag, so the exact markup is asserted.
        Assert.Contains("[txt_giantsDestroyed] <color=#00FFFFFF>1</color>", Commands.Show());
    }

    [Fact]
    public void MatchControlsPauseSwitchTheViewStepTheTargetRestartAndExit()
    {
        Commands game = Match.StartQuickGame();
        Camera3D camera3D = CameraController.Instance.GetCamera3D();
        game.Run("press GameControllerBase.Pause");
        Assert.Equal(0f, Time.timeScale);
        game.Run("press GameControllerBase.ReturnToGame");
        Assert.Equal(1f, Time.timeScale);

        // Stepping targets in the 2D view must leave the main camera active; in the 3D view, Next
        // followed by Prev must return to the same target.
        game.Run("press CameraController.NextTarget");
        game.Run("press CameraController.PrevTarget");
        Assert.True(CameraController.Instance.GetMainCamera().isActiveAndEnabled);
        game.Run("press GameControllerBase.SetViewMode View3D");
        Assert.True(camera3D.isActiveAndEnabled);
        PhysicObject first = camera3D.GetTarget();
        game.Run("press CameraController.NextTarget");
        Assert.NotSame(first, camera3D.GetTarget());
        game.Run("press CameraController.PrevTarget");
        Assert.Same(first, camera3D.GetTarget());
        game.Run("press GameControllerBase.SetViewMode View2D");
        Assert.True(CameraController.Instance.GetMainCamera().isActiveAndEnabled);

        game.Run("press GameControllerBase.RestartGame");
        game.Run("wait 3");
        Assert.Equal(GameState.Started, GameControllerBase.State);
        // Restarting builds the match again with two giants; bodies marked as layout are left out
        // of the count.
        Assert.Equal(2, PhysicsController.Instance.GetPhysicBodies().Count(b => b.Obj.Type == PlayObjectType.StarGiant && !b.Obj.IsLayout));
        game.Run("press GameControllerBase.ExitToMenu");
        game.Run("wait 0.5");
        // Exiting clears the current level, and the version text shows that the main menu is back.
        Assert.Null(LevelController.Instance.GetCurrentLevel());
        Assert.Contains("[txt_version]", Commands.Show());
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void DragFromTheOwnGiantLaunchesTheSelectedStarAndSpendsItsEnergy()
    {
        Commands game = Match.StartQuickGame();
        Player local = PlayerController.Instance.GetLocalPlayer();
        PhysicObject giant = local.GetObjectsList(PlayObjectType.StarGiant)[0];
        List<PhysicObject> launched = new List<PhysicObject>();
        List<int> spent = new List<int>();
        EnergyController.Instance.OnCreateNewObject += (obj, energy) => { launched.Add(obj); spent.Add(energy); };

        game.Run("press UIGame.SelectObjectToLaunch " + Scene.Dwarf);
        // The drag starts 30 world units to the right of the giant, converted to screen pixels
        // through the main camera.
        Vector2 from = Match.ToScreen(giant.transform.position + new Vector3(30f, 0f, 0f));
        // Invariant culture keeps decimal points in the command text on any locale; the finger
        // moves 150 pixels up over 0.3 seconds.
        game.Run(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {0} {2} 0.3", from.x, from.y, from.y + 150f));

        Assert.Single(launched);
        Assert.Equal(PlayObjectType.Star, launched[0].Type);
        Assert.Equal(TeamClass.Red, launched[0].team.TeamClass);
        Assert.Equal(10, spent[0]);
        game.Run("wait 0.5");
        // Dragging up launches the star downward, so after half a second it must be more than one
        // unit below the giant.
        Assert.True(launched[0].transform.position.y < giant.transform.position.y - 1f);
    }

    [Fact]
    public void AnOverlongDragIsHeldAtTheMaximumAndFollowsTheFingerBack()
    {
        Commands game = Match.StartQuickGame();
        PhysicObject giant = PlayerController.Instance.GetLocalPlayer().GetObjectsList(PlayObjectType.StarGiant)[0];
        ObjectTouchHandler aim = ObjectTouchHandler.Instance;
        game.Run("press UIGame.SelectObjectToLaunch " + Scene.Dwarf);
        Vector2 from = Match.ToScreen(giant.transform.position + new Vector3(30f, 0f, 0f));

        // Touches are fed directly so the launch distance can be read between moves, before the
        // finger is lifted.
        Commands.Finger(from, Vector2.zero, TouchPhase.Began);
        // A 600-pixel pull goes past the limit, so the distance is held at maxDistance.
        Commands.Finger(from + new Vector2(0f, 600f), new Vector2(0f, 600f), TouchPhase.Moved);
        Assert.Equal(aim.maxDistance, aim.GetLaunchDistance(), 0.01f);
        // Moving back to 100 pixels from the start gives 100 minus minDistance: the distance
        // follows the finger again at once, measured from minDistance.
        Commands.Finger(from + new Vector2(0f, 100f), new Vector2(0f, -500f), TouchPhase.Moved);
        Assert.Equal(100f - aim.minDistance, aim.GetLaunchDistance(), 0.01f);
        Commands.Finger(from + new Vector2(0f, 100f), Vector2.zero, TouchPhase.Ended);
        // Called with no touches, this leaves the input empty so the ended finger does not carry
        // into later commands.
        Input.SetTouches();
    }

    [Fact]
    public void AMatchStartsWithTheCameraOffTheMapPlaneAndNoStartLayoutLeft()
    {
        Commands game = Play.Start();
        // Smooth zoom is turned off before the match starts, so the camera position is checked
        // where it ends up rather than partway through a zoom.
        MapTouchHandler.Instance.smoothZoom = false;
        Match.StartQuickGame(game);

        Assert.True(CameraController.Instance.GetMainCamera().transform.position.z < 0f);
        Assert.DoesNotContain("_objectLayout_", Commands.Show());
    }

    [Fact]
    public void ShortDragLaunchesNothing()
    {
        Commands game = Match.StartQuickGame();
        PhysicObject giant = PlayerController.Instance.GetLocalPlayer().GetObjectsList(PlayObjectType.StarGiant)[0];
        int launched = 0;
        EnergyController.Instance.OnCreateNewObject += (obj, energy) => launched++;

        game.Run("press UIGame.SelectObjectToLaunch " + Scene.Dwarf);
        Vector2 from = Match.ToScreen(giant.transform.position + new Vector3(30f, 0f, 0f));
        // A 2-pixel drag is too short to launch anything, so no creation event fires.
        game.Run(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {0} {2} 0.3", from.x, from.y, from.y + 2f));

        Assert.Equal(0, launched);
    }

    [Fact]
    public void LosingTheLastGiantDefeatsItsTeamAndTheOtherWins()
    {
        Commands game = Match.StartQuickGame();
        Player computer = PlayerController.Instance.GetEnemiesList(PlayerController.Instance.GetLocalPlayer())[0];
        int wins = 0;
        // The handler is kept in a variable so it can be removed after the wait; the event is
        // static and would otherwise keep counting in later tests.
        System.Action onWin = () => wins++;
        GameControllerBase.OnLocalPlayerWin += onWin;

        foreach (PhysicObject obj in computer.GetObjectsList(PlayObjectType.StarGiant))
            obj.Kill(null, ObjectKillType.Destroy, true);
        game.Run("wait 0.1");
        GameControllerBase.OnLocalPlayerWin -= onWin;

        Assert.Equal(PlayerState.Defeat, computer.GetState());
        Assert.Equal(PlayerState.Win, PlayerController.Instance.GetLocalPlayer().GetState());
        Assert.Equal(1, wins);
        Assert.Equal(GameState.Ended, GameControllerBase.State);
    }

    [Fact]
    public void WinnerIsTheLastPlayerNotDefeated()
    {
        Play.Start();
        PlayerController players = PlayerController.Instance;
        // Players are built and added by hand, without a match, so only the winner check itself is
        // tested.
        Player a = new Player(PlayerControlType.Human, true);
        Player b = new Player(PlayerControlType.AI, false);
        Player c = new Player(PlayerControlType.AI, false);
        players.AddNewPlayer(a);
        players.AddNewPlayer(b);
        players.AddNewPlayer(c);

        b.SetState(PlayerState.Defeat);
        // While two players are still not defeated there is no winner, and null is returned.
        Assert.Null(players.CheckForWinner());
        c.SetState(PlayerState.Defeat);
        Assert.Same(a, players.CheckForWinner());
    }

    [Fact]
    public void LevelSetUpChangesMapSizeSlotsAndComputerLevel()
    {
        Commands game = Play.Start();
        LevelData level = LevelController.Instance.NewStandartGameLevel();
        Assert.Equal(2, level.GetSlotsCount());

        // Slot 3 exists only once the map size is Medium. Setting it to AI puts an AI player in
        // it, and closing it removes that player.
        LevelController.Instance.SetMapSize(MapController.Instance.GetMapSize("Medium"));
        Assert.Equal(3, level.GetSlotsCount());
        LevelController.Instance.SetSlotStatus(3, SlotStatus.AI);
        Assert.Equal(PlayerControlType.AI, level.GetSlot(3).GetPlayer().GetControl());
        LevelController.Instance.SetSlotStatus(3, SlotStatus.Closed);
        Assert.Null(level.GetSlot(3).GetPlayer());
        // The AI level set through slot 2 is read back from the level as a whole.
        LevelController.Instance.SetAILevel(level.GetSlot(2), AILevel.Hard);
        Assert.Equal(AILevel.Hard, level.GetAILevel());
    }

    [Fact]
    public void SlotsSharingATeamAreGivenFreeTeams()
    {
        Commands game = Play.Start();
        LevelData level = LevelController.Instance.NewStandartGameLevel();
        // Slot 2 is forced onto red; after the fix, slots 1 and 2 must hold different teams,
        // whatever team slot 1 had.
        level.GetSlot(2).SetTeam(TeamController.Instance.GetTeam(TeamClass.Red));

        level.UpdateAndFixTeams();

        Assert.NotEqual(level.GetSlot(1).GetTeam().TeamClass, level.GetSlot(2).GetTeam().TeamClass);
    }

    [Theory]
    [InlineData(SpawnPointRelativeType.ToTeam)]
    [InlineData(SpawnPointRelativeType.ToNumber)]
    public void PlayersSpawnWhereTheirConfigSays(SpawnPointRelativeType rule)
    {
        Commands game = Play.Start();
        game.Run("press MenuController.SelectSinglePlayerMenu");
        LevelData level = LevelController.Instance.NewStandartGameLevel();
        // The spawn rule and the spawn number in the general player config are set through
        // Scene.Set before the level starts.
        Scene.Set(level.GetGeneralPlayerConfig(), "_spawnPointRelativeType", rule);
        Scene.Set(level.GetGeneralPlayerConfig(), "_spawnPointNumber", 2);
        game.Run("press MenuController.SelectLevelMenu");
        game.Run("click button_start");
        game.Run("wait 3");

        Player local = PlayerController.Instance.GetLocalPlayer();
        SpawnPoint point = MapController.Instance.GetCurrentMap().GetSpawnPoint(local);
        // ToTeam places the player at the point whose number is its team class as an integer,
        // while ToNumber uses point 2 from the config.
        Assert.Equal(rule == SpawnPointRelativeType.ToTeam ? (int)local.GetTeam().TeamClass : 2, point.GetNumber());
    }
}
