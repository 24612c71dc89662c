/*
 * Tracks orbits between bodies and their dominant bodies, driven by events that EnableController
 * subscribes and DisableController unsubscribes. A new dominant for a body first removes the orbit
 * GetOrbitWithObject finds for that body, then stores a fresh Orbit under GetOrbitID. Losing a
 * dominant, a removed PlayObject or a game start removes orbits, raising OnRemoveOrbit before each
 * entry leaves the dictionary. UpdateMe then hands each orbit that is active and old enough to
 * OrbitDrawer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the live orbits, keyed by an id made of the body's and dominant's hash codes. It raises
/// OnCreateNewOrbit and OnRemoveOrbit as orbits form and break, and draws the stable ones on every
/// update.
/// </summary>
public class OrbitController : ControllerBase
{
    /// <summary>
    /// Static, so one threshold is shared by every controller; an orbit whose lifetime equals it
    /// already counts as stable.
    /// </summary>
    public static float timeToSetOrbitIsStable = 2.0f;

    /// <summary>
    /// Raised after the orbit is stored, so handlers can already find it through GetOrbits.
    /// </summary>
    public static event Action<Orbit> OnCreateNewOrbit;
    public static event Action<Orbit> OnRemoveOrbit;

    // local values
    private Dictionary<long, Orbit> _orbits = new Dictionary<long, Orbit>();

    // getters & setters
    public static OrbitController Instance { get; protected set; }

    /// <summary>
    /// Returns the live dictionary, not a copy; RemoveAll swaps in a new one, so a reference kept
    /// from here goes stale after a game start.
    /// </summary>
    public Dictionary<long, Orbit> GetOrbits()
    {
        return _orbits;
    }

    public static long GetOrbitID(int hash1, int hash2)
    {
        // The uint cast stops sign extension of the larger hash from filling the upper half with
        // ones; for hashes -1 and 5 the id is 0xFFFFFFFF00000005.
        return ((long)System.Math.Min(hash1, hash2) << 32) | (uint)System.Math.Max(hash1, hash2);
    }

    public bool IsStableOrbit(Orbit orbit)
    {
        if (!orbit.IsActiveOrbit() || orbit.GetLifeTime() < timeToSetOrbitIsStable)
        {
            return false;
        }

        return true;
    }

    public List<Orbit> GetStableOrbits()
    {
        var orbits = new List<Orbit>();
        // Linear scan in dictionary enumeration order; the result is a new list, so callers may
        // remove orbits while walking it.
        foreach (KeyValuePair<long, Orbit> pair in _orbits)
        {
            if (!IsStableOrbit(pair.Value))
                continue;

            orbits.Add(pair.Value);
        }
        
        return orbits;
    }

    public List<Orbit> GetOrbitsWithDominant(PhysicObject dominant)
    {
        var orbits = new List<Orbit>();

        // Orbits are matched on GetHashCode, the same values the ids are built from.
        var dominantId = dominant.GetHashCode();
        foreach (KeyValuePair<long, Orbit> pair in _orbits)
        {
            if (pair.Value.IsDominant(dominantId))
            {
                orbits.Add(pair.Value);
            }
        }

        return orbits;
    }

    public List<Orbit> GetOrbitsWithObject(PhysicObject obj)
    {
        var orbits = new List<Orbit>();

        var objId = obj.GetHashCode();
        foreach (KeyValuePair<long, Orbit> pair in _orbits)
        {
            if (pair.Value.Contains(objId))
            {
                orbits.Add(pair.Value);
            }
        }

        return orbits;
    }

    public Orbit GetOrbitWithAny(PhysicObject obj)
    {
        // Returns the first match in enumeration order, so with several orbits holding obj the
        // choice is not fixed.
        foreach (KeyValuePair<long, Orbit> pair in _orbits)
        {
            if (pair.Value.Contains(obj.GetHashCode()))
            {
                return pair.Value;
            }
        }

        return null;
    }

    public Orbit GetOrbitWithObjectDominant(PhysicObject obj)
    {
        foreach (KeyValuePair<long, Orbit> pair in _orbits)
        {
            if (pair.Value.IsDominant(obj.GetHashCode()))
            {
                return pair.Value;
            }
        }

        return null;
    }

    public Orbit GetOrbitWithObject(PhysicObject obj)
    {
        foreach (KeyValuePair<long, Orbit> pair in _orbits)
        {
            // Matches with IsOrbitObject rather than Contains, so the dominant side of an orbit is
            // not matched the same way as in GetOrbitWithAny.
            if (pair.Value.IsOrbitObject(obj.GetHashCode()))
            {
                return pair.Value;
            }
        }

        return null;
    }

    protected override void Awake()
    {
        base.Awake();

        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Instance = null;
    }

    public override void EnableController()
    {
        // Each += here needs its -= in DisableController; the events are static and would
        // otherwise keep calling this controller.
        PhysicsController.OnFindNewDominantForceBody += TryCreateNewOrbit;
        PhysicsController.OnBodyHasNoDominantForce += TryRemoveOrbitForNoDominant;
        PlayObject.OnPlayObjectRemoved += RemoveAllOrbitsWithObject;
        GameControllerBase.OnGameStarted += RemoveAll;

        base.EnableController();
    }

    public override void DisableController()
    {
        PhysicsController.OnFindNewDominantForceBody -= TryCreateNewOrbit;
        PhysicsController.OnBodyHasNoDominantForce -= TryRemoveOrbitForNoDominant;
        PlayObject.OnPlayObjectRemoved -= RemoveAllOrbitsWithObject;
        GameControllerBase.OnGameStarted -= RemoveAll;

        base.DisableController();
    }

    public override void UpdateMe()
    {
        base.UpdateMe();

        UpdateDraw();
    }

    public void RemoveAllOrbitsWithObject(PlayObject obj)
    {
        // retry remove
        var orbits = GetOrbitsWithObject((PhysicObject)obj);
        // Removal works on the list collected above; removing from _orbits while enumerating it
        // would throw. obj must be a PhysicObject or the cast throws.
        for (int i = 0; i < orbits.Count; i++)
        {
            var orbit = orbits[i];
            TryRemoveOrbit(orbit);
        }
    }

    public void TryCreateNewOrbit(PhysicBody body, PhysicBody dominant)
    {
        // The key is order-independent: hash codes 10 and 32 give the same id whichever is dominant,
        // and no other pair gives it.
        var orbitId = GetOrbitID(dominant.Obj.GetHashCode(), body.Obj.GetHashCode());
        // A pair that already has an orbit is left alone and raises no event.
        if (GetOrbits().ContainsKey(orbitId))
        {
            return;
        }

        // The body's previous orbit is removed, with OnRemoveOrbit, before the new one is added.
        var orbitWithObj = GetOrbitWithObject(body.Obj);
        if (orbitWithObj != null)
        {
            TryRemoveOrbitForNoDominant(body);
        }

        // Constructor order is the orbiting body first, then the dominant.
        Orbit orbit = new Orbit(body.Obj, dominant.Obj);

        _orbits.Add(orbitId, orbit);

        if (OnCreateNewOrbit == null)
            return;

        OnCreateNewOrbit(orbit);
    }

    public void TryRemoveOrbitForNoDominant(PlayObject obj)
    {
        // Exact type match: an object of a subclass of PhysicObject returns here without anything
        // being removed.
        if (obj.GetType() != typeof(PhysicObject))
        {
            return;
        }

        var orbit = GetOrbitWithObject((PhysicObject)obj);
        if (orbit == null)
        {
            return;
        }

        var orbitId = orbit.GetID();

        // The event fires while the orbit is still in the dictionary, so handlers still see it
        // there.
        if (OnRemoveOrbit != null)
            OnRemoveOrbit(orbit);

        _orbits.Remove(orbitId);
    }

    public void TryRemoveOrbit(Orbit orbit)
    {
        var orbitId = orbit.GetID();
        // Only an id still present is removed, so repeated calls for one orbit raise OnRemoveOrbit
        // once.
        if (orbit == null || !GetOrbits().ContainsKey(orbitId))
        {
            return;
        }

        if (OnRemoveOrbit != null)
            OnRemoveOrbit(orbit);

        _orbits.Remove(orbitId);
    }

    public void TryRemoveOrbitForNoDominant(PhysicBody body)
    {
        // Unlike the PlayObject overload, this one has no type check and looks up body.Obj
        // directly.
        var orbit = GetOrbitWithObject(body.Obj);
        if (orbit == null)
        {
            return;
        }

        var orbitId = orbit.GetID();

        if (OnRemoveOrbit != null)
            OnRemoveOrbit(orbit);

        _orbits.Remove(orbitId);
    }

    public void RemoveAll()
    {
        // Handlers must not add or remove orbits here: changing _orbits during this loop throws.
        foreach (KeyValuePair<long, Orbit> pair in _orbits)
        {
            if (OnRemoveOrbit == null)
                continue;

            OnRemoveOrbit(pair.Value);
        }

        _orbits = new Dictionary<long, Orbit>();
    }

    public void UpdateDraw()
    {
        // Draws from a snapshot of stable orbits each update; OrbitDrawer.Instance must exist by
        // then.
        var orbits = GetStableOrbits();
        for (int i = 0; i < orbits.Count; i++)
        {
            OrbitDrawer.Instance.Draw(orbits[i]);
        }
    }
}
