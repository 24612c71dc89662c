/// <summary>
/// LocalPlayerData saves a state by its position here: keep the order.
/// </summary>
public enum ProgressState
{
    Closed,
    Opened,
    Completed,
    UnknownState
}
