/// <summary>
/// Sent over the network as a short.
/// </summary>
public enum PlayObjectType
{
    UnknownObject,
    Star,
    StarGiant,
    BlackHole
}
