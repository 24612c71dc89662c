/// <summary>
/// CheckForWinner counts only players not in Defeat or NotInGame; AddNewPlayer sets WaitForPlay.
/// </summary>
public enum PlayerState
{
    NotInGame,
    WaitForPlay,
    Win,
    Defeat
}
