using System;
using UnityEngine;

/// <summary>
/// One kind of object a player can launch: its prefab, mass, launch impulses and energy cost. It
/// keeps the layout (the aimed, not yet launched object) it has made.
/// </summary>
[Serializable]
public class CreatableObjectData
{
    [SerializeField] private string _name;
    [SerializeField] private PhysicObject _prefab;
    [SerializeField] private float _mass = 10f;
    [SerializeField] private int _energyCost = 10;
    /// <summary>Added to the cost for each star giant the player owns.</summary>
    [SerializeField] private int _energyCostPerGiant = 0;
    public float minLaunchImpulse = 5f;
    public float maxLaunchImpulse = 20f;

    private PhysicObject _layout;

    public string GetName()
    {
        return _name;
    }

    public float GetMass()
    {
        return _mass;
    }

    public PlayObjectType GetObjectType()
    {
        return _prefab.Type;
    }

    public float GetRandomImpulse()
    {
        return UnityEngine.Random.Range(minLaunchImpulse, maxLaunchImpulse);
    }

    public int GetTotalEnergyCost(int giantsCount)
    {
        return _energyCost + _energyCostPerGiant * giantsCount;
    }

    public bool CanCreate(int energy, int generators)
    {
        return energy >= GetTotalEnergyCost(generators);
    }

    /// <summary>
    /// A new layout at pos, in place of the one made before.
    /// </summary>
    public PhysicObject CreateLayout(Vector2 pos)
    {
        RemoveLayout();
        _layout = Spawner.CreateObjectLayout(_prefab, pos, _mass);
        return _layout;
    }

    /// <summary>
    /// The current layout; with create set, one is made where there is none.
    /// </summary>
    public PhysicObject GetLayout(bool create)
    {
        if (_layout == null && create)
            _layout = Spawner.CreateObjectLayout(_prefab, _mass);
        return _layout;
    }

    public void RemoveLayout()
    {
        if (_layout != null)
            UnityEngine.Object.Destroy(_layout.gameObject);
        _layout = null;
    }

    public CreatableObjectData Clone()
    {
        CreatableObjectData clone = (CreatableObjectData)MemberwiseClone();
        clone._layout = null;
        return clone;
    }
}
