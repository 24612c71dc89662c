/// <summary>
/// Four AI difficulty levels, Easy to Impossible, valued 0 to 3.
/// </summary>
public enum AILevel
{
    Easy,
    Normal,
    Hard,
    Impossible
}
