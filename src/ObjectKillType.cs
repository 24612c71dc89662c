/// <summary>
/// Sent over the network as an int.
/// </summary>
public enum ObjectKillType
{
    Absorb,
    Destroy
}
