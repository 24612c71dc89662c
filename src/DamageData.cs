/// <summary>
/// Carries one damage event between two physic objects: sender, receiver, force, total damage, and
/// the destroyed and split masses. Every field is fixed at construction except destroyedMass, which
/// can still be changed afterwards.
/// </summary>
public class DamageData
{
    public readonly PhysicObject sender;
    public readonly PhysicObject receiver;
    public readonly float totalDamage;
    public float destroyedMass;
    public readonly float splitMass;
    public readonly float force;
    public DamageData(PhysicObject sender, PhysicObject receiver, float force, float totalDamage, float destroyedMass, float splitMass)
    {
        this.sender = sender;
        this.receiver = receiver;
        this.force = force;
        this.totalDamage = totalDamage;
        this.destroyedMass = destroyedMass;
        this.splitMass = splitMass;
    }
}
