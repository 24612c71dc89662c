/// <summary>
/// A message as the LAN test transport hands it on: its text, in NetWriter's form.
/// </summary>
public class NetMessageTEST
{
    public readonly string data;
    public readonly int connectionId;

    public NetMessageTEST(string data, int connectionId)
    {
        this.data = data;
        this.connectionId = connectionId;
    }
}
