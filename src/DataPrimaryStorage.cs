/// <summary>
/// GameData.GetPrimaryStorage reads these ids.
/// </summary>
public enum DataPrimaryStorage
{
    Unknown = 0,
    Local = 1,
    Cloud = 2
}
