using System;
using UnityEngine;

/// <summary>
/// A play object with a physic body: it absorbs and is absorbed, deals and takes damage, and is
/// killed when its mass runs out. The prefabs carry its subclasses (Star, StarGiant, BlackHole).
/// </summary>
[RequireComponent(typeof(PhysicBody))]
public class PhysicObject : PlayObject
{
    public static event Action<PhysicObject> OnNewPhysicObjectCreated;
    public static event Action<PhysicObject, PhysicObject, ObjectKillType> OnKilled;
    public static event Action<DamageData> OnGetDamage;
    public static event Action<AbsorbtionData> OnAbsorbed;

    [SerializeField] private bool _canAbsorb = true;
    [SerializeField] private bool _canBeAbsorbed = true;
    [SerializeField] private bool _absorbOnlySmaller = true;
    [SerializeField] private float _absorbDistanceFactor = 2.6f;
    [SerializeField] private float _absorbtionRate = 1f;
    [SerializeField] private bool _canDestruct = true;
    [SerializeField] private bool _canBeDestructed = true;
    [SerializeField] private bool _getEnergyByKilledObject = true;

    private PhysicBody _body;
    private bool _killed;

    public PhysicBody Body
    {
        get
        {
            if (_body == null)
                _body = GetComponent<PhysicBody>();
            return _body;
        }
    }

    public bool CanAbsorb { get { return _canAbsorb; } set { _canAbsorb = value; } }
    public bool CanBeAbsorbed { get { return _canBeAbsorbed; } set { _canBeAbsorbed = value; } }
    public bool AbsorbOnlySmaller { get { return _absorbOnlySmaller; } }
    public float AbsorbDistanceFactor { get { return _absorbDistanceFactor; } }
    public float AbsorbtionRate { get { return _absorbtionRate; } }
    public bool CanDestruct { get { return _canDestruct; } set { _canDestruct = value; } }
    public bool CanBeDestructed { get { return _canBeDestructed; } set { _canBeDestructed = value; } }
    public bool GetEnergyByKilledObject { get { return _getEnergyByKilledObject; } }

    /// <summary>
    /// The kill type as it is sent over the network, an int of its value.
    /// </summary>
    public static ObjectKillType GetKillType(int id)
    {
        return (ObjectKillType)id;
    }

    protected override void OnCreated()
    {
        base.OnCreated();
        OnNewPhysicObjectCreated?.Invoke(this);
    }

    public void UpdateSkin(Skin skin)
    {
        Skin = skin;
    }

    /// <summary>
    /// A layout keeps its body and components still; once spawned from it they work again.
    /// </summary>
    public void EnableAfterSpawnObjects()
    {
        foreach (ComponentBase component in GetComponentsInChildren<ComponentBase>())
            component.enabled = true;
        Body.enabled = true;
    }

    /// <summary>
    /// The donar loses the mass just taken; the absorber that empties it kills it.
    /// </summary>
    public void AbsorbMass(AbsorbtionData data)
    {
        OnAbsorbed?.Invoke(data);
        if (Body.Mass - data.lastAbsorbedMass <= 0f)
            Kill(data.absorber, ObjectKillType.Absorb, true);
        Body.Mass -= data.lastAbsorbedMass;
        Body.UpdateSizeRelativeToMass();
    }

    /// <summary>
    /// The destroyed part of the damage is taken from the mass; the sender that empties it kills it.
    /// </summary>
    public void GetDamage(DamageData damage)
    {
        OnGetDamage?.Invoke(damage);
        if (Body.Mass - damage.destroyedMass <= 0f)
            Kill(damage.sender, ObjectKillType.Destroy, true);
        Body.Mass -= damage.destroyedMass;
        Body.UpdateSizeRelativeToMass();
    }

    /// <summary>
    /// OnKilled fires once per object, before it is destroyed (when destroy is set).
    /// </summary>
    public void Kill(PhysicObject killer, ObjectKillType killType, bool destroy)
    {
        if (_killed)
            return;
        _killed = true;
        OnKilled?.Invoke(killer, this, killType);
        if (destroy)
            Destroy();
    }
}
