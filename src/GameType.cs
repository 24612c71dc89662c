/// <summary>
/// Single-player or multiplayer game; SinglePlayer is the default value 0.
/// </summary>
public enum GameType
{
    SinglePlayer,
    MultiPlayer
}
