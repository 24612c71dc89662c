/// <summary>
/// GameData writes (int) of these and GetStorageType reads them back.
/// </summary>
public enum DataStorageType
{
    Unknown = 0,
    Local = 1,
    Cloud = 2,
    Both = 3
}
