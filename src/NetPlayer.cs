/// <summary>
/// This process as a peer of the LAN test network.
/// </summary>
public class NetPlayer
{
    public NetPlayer(int id)
    {
        Id = id;
    }

    public int Id { get; private set; }
}
