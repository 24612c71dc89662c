/// <summary>
/// The BlackHole prefab's object; it adds nothing to PhysicObject but its type, which the damage and
/// absorption rules ask for.
/// </summary>
public class BlackHole : PhysicObject
{
}
