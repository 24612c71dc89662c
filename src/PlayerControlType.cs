/// <summary>
/// Who controls a player: NoSelect, Human or AI.
/// </summary>
public enum PlayerControlType
{
    NoSelect,
    Human,
    AI
}
