/// <summary>
/// Touch modes; UIGame switches to Object once a launch object is chosen.
/// </summary>
public enum TouchControlType
{
    NoSelect,
    Map,
    Object
}
