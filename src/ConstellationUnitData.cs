/// <summary>
/// Fixed pairing of a connector with the object it connects; both checks compare the argument with
/// the stored reference using ==.
/// </summary>
public class ConstellationUnitData
{
    public readonly PlayObject connector;
    public readonly PlayObject objectToConnect;

    public ConstellationUnitData(PlayObject connector, PlayObject objectToConnect)
    {
        this.connector = connector;
        this.objectToConnect = objectToConnect;
    }

    public bool IsObjectToConnect(PlayObject objectToConnect)
    {
        return this.objectToConnect == objectToConnect;
    }

    public bool IsConnector(PlayObject connector)
    {
        return this.connector == connector;
    }
}
