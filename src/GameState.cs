/// <summary>
/// A game's progress: not started, started or ended, valued 0–2.
/// </summary>
public enum GameState
{
    NotStarted,
    Started,
    Ended
}
