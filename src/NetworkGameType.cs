/// <summary>
/// Network game kinds; QuickGame, value 0, is the only member.
/// </summary>
public enum NetworkGameType
{
    QuickGame
}
