/// <summary>
/// The StarGiant prefab's object; it adds nothing to PhysicObject but its type, which the damage and
/// absorption rules ask for.
/// </summary>
public class StarGiant : PhysicObject
{
}
