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
        string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
        saved?.Invoke();
        UnityEngine.Random.InitState(1);
        PlayerLoop.Exceptions.Clear();
        Debug.Output = line => { };
        return Commands.Start();
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        T[] found = UnityEngine.Object.FindObjectsOfType<T>();
        return found.Length > 0 ? found[0] : null;
    }
}
