using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game as the start does, with its own preferences file, and drives it with the
/// start's commands.
/// </summary>
public static class Play
{
    public static Commands Start(Action saved = null)
    {
        Debug.Output = line => { };
        TearDown();
        PlayerLoop.Exceptions.Clear();
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt"));
        // Tips off unless a test turns them on: a tip pauses the game until it is closed.
        PlayerPrefs.SetInt("Tips", 0);
        saved?.Invoke();
        UnityEngine.Random.InitState(1);
        return Commands.Start();
    }

    /// <summary>
    /// A new run of the program on the preferences this one saved as it closed.
    /// </summary>
    public static Commands Restart()
    {
        TearDown();
        string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        File.Copy(Environment.GetEnvironmentVariable("PLAYERPREFS_PATH"), prefs);
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
        return Commands.Start();
    }

    /// <summary>
    /// The running scene goes, its objects saving what they save as they go.
    /// </summary>
    static void TearDown()
    {
        UnityEngine.SceneManagement.SceneManager.Builder = name => { };
        UnityEngine.SceneManagement.SceneManager.LoadScene("Empty");
        PlayerLoop.Frame();
        PlayerPrefs.Save();
        Time.timeScale = 1f;
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        T[] found = UnityEngine.Object.FindObjectsOfType<T>();
        return found.Length > 0 ? found[0] : null;
    }
}

public static class Match
{
    /// <summary>
    /// Single player, the standard level, the level menu's start button: as the menu's buttons do.
    /// </summary>
    public static Commands StartQuickGame()
    {
        return StartQuickGame(Play.Start());
    }

    public static Commands StartQuickGame(Commands game)
    {
        game.Run("wait 0.5");
        game.Run("press MenuController.SelectSinglePlayerMenu");
        game.Run("press LevelController.NewStandartGameLevel");
        game.Run("press MenuController.SelectLevelMenu");
        game.Run("click button_start");
        game.Run("wait 3");
        return game;
    }

    /// <summary>
    /// Single player, a campaign, the level menu's start button.
    /// </summary>
    public static Commands StartCampaignLevel(Commands game)
    {
        game.Run("wait 0.5");
        game.Run("press MenuController.SelectSinglePlayerMenu");
        game.Run("press UISinglePlayer.SelectCampaign");
        game.Run("click button_start");
        game.Run("wait 3");
        return game;
    }

    /// <summary>
    /// Every star giant of the player is destroyed, as enemy fire would.
    /// </summary>
    public static void Destroy(Commands game, Player player)
    {
        foreach (PhysicObject giant in player.GetObjectsList(PlayObjectType.StarGiant))
            giant.Kill(null, ObjectKillType.Destroy, true);
        game.Run("wait 0.5");
    }

    public static Player Computer()
    {
        return PlayerController.Instance.GetEnemiesList(PlayerController.Instance.GetLocalPlayer())[0];
    }

    /// <summary>
    /// Where a world point shows on the screen, through the main camera (perspective, looking along z).
    /// </summary>
    public static UnityEngine.Vector2 ToScreen(UnityEngine.Vector3 world)
    {
        UnityEngine.Camera camera = CameraController.Instance.GetMainCamera();
        UnityEngine.Vector3 offset = world - camera.transform.position;
        float halfHeight = offset.z * (float)System.Math.Tan(camera.fieldOfView * UnityEngine.Mathf.Deg2Rad / 2f);
        float halfWidth = halfHeight * UnityEngine.Screen.width / UnityEngine.Screen.height;
        return new UnityEngine.Vector2((offset.x / halfWidth + 1f) / 2f * UnityEngine.Screen.width, (offset.y / halfHeight + 1f) / 2f * UnityEngine.Screen.height);
    }
}
