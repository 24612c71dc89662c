/// <summary>
/// Team.Id and the ToTeam spawn-point number are these values.
/// </summary>
public enum TeamClass
{
    NoSelect = 0,
    Red = 1,
    Blue = 2,
    White = 3,
    Violet = 4,
    Neutral = 5
}
