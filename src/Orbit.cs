using UnityEngine;

/// <summary>
/// An object held by a dominant one. Objects are known by their hash, as OrbitController keys them;
/// the orbit's id holds both hashes, the smaller in its high half, so it is the same whichever is dominant.
/// </summary>
public class Orbit
{
    private readonly PhysicObject _obj;
    private readonly PhysicObject _dominant;
    private readonly int _objHash;
    private readonly int _dominantHash;
    private readonly float _startTime;

    public Orbit(PhysicObject obj, PhysicObject dominant)
    {
        _obj = obj;
        _dominant = dominant;
        _objHash = obj.GetHashCode();
        _dominantHash = dominant.GetHashCode();
        _startTime = Time.time;
    }

    public long GetID()
    {
        return OrbitController.GetOrbitID(_dominantHash, _objHash);
    }

    public PhysicObject GetObject()
    {
        return _obj;
    }

    public PhysicObject GetDominant()
    {
        return _dominant;
    }

    public bool IsDominant(int objHash)
    {
        return objHash == _dominantHash;
    }

    public bool IsOrbitObject(int objHash)
    {
        return objHash == _objHash;
    }

    public bool Contains(int objHash)
    {
        return IsDominant(objHash) || IsOrbitObject(objHash);
    }

    /// <summary>
    /// Active while both objects are still in play.
    /// </summary>
    public bool IsActiveOrbit()
    {
        return _obj != null && _dominant != null;
    }

    public float GetLifeTime()
    {
        return Time.time - _startTime;
    }

    public float GetRadius()
    {
        if (!IsActiveOrbit())
            return 0f;
        return (_obj.transform.position - _dominant.transform.position).magnitude;
    }
}
