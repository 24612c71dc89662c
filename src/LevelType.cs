/// <summary>
/// Two level kinds, Standart and Rating, valued 0 and 1 respectively.
/// </summary>
public enum LevelType
{
    Standart,
    Rating
}
