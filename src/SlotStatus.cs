/// <summary>
/// Four slot states numbered 0 to 3, so an unset value reads as Opened.
/// </summary>
public enum SlotStatus
{
    Opened,
    Closed,
    AI,
    Player
}
