/// <summary>
/// A player's network state, Offline or Online.
/// </summary>
public enum PlayerNetworkState
{
    Offline,
    Online
}
