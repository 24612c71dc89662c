using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The creation area around a star giant: objects are launched from a ring whose sizes, per object
/// type, are factors of the normal radius (the giant's size times _areaRadiusFactor).
/// </summary>
public class ObjectCreator : ComponentBase
{
    [SerializeField] private float _areaRadiusFactor = 1.5f;
    [SerializeField] private List<CreationAreaCounter> _counters = new List<CreationAreaCounter>();

    public float GetAreaNormalRadius()
    {
        return transform.localScale.x * _areaRadiusFactor;
    }

    /// <summary>
    /// The ring's sizes for a type; without a counter for it, the ring is the normal radius to
    /// twice it.
    /// </summary>
    public float GetMinRadius(PlayObjectType type)
    {
        CreationAreaCounter counter = _counters.Find(c => c.GetObjectType() == type);
        return counter != null ? counter.GetMinSize(GetAreaNormalRadius()) : GetAreaNormalRadius();
    }

    public float GetMaxRadius(PlayObjectType type)
    {
        CreationAreaCounter counter = _counters.Find(c => c.GetObjectType() == type);
        return counter != null ? counter.GetMaxSize(GetAreaNormalRadius()) : GetAreaNormalRadius() * 2f;
    }
}
