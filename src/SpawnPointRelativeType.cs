/// <summary>
/// Three spawn-point modes numbered 0 to 2; an unset value reads as ToNumber.
/// </summary>
public enum SpawnPointRelativeType
{
    ToNumber,
    ToRandom,
    ToTeam
}
