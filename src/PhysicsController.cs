/*
 * Moves the physic bodies every frame, but works out the forces between them only at fixed steps
 * of game time. UpdateMe first moves each body by its velocity (ActingForce) and its steady move,
 * then adds game time until a step of updateGravityFrequency has passed. On that step each body
 * gains the pull of the bodies above its force level, and the controller reports when its
 * strongest puller changes. Last, it checks every pair for overlap. _bodies is filled by
 * PhysicBody as it is enabled and disabled, and GetPhysicBodies leaves out destroyed bodies and
 * layouts before each use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the physic bodies. Every updateGravityFrequency of game time each body is pulled by the
/// bodies of a higher force level within reach, overlapping bodies are reported as triggers,
/// and bodies that strike each other as collisions.
/// </summary>
public class PhysicsController : ControllerBase
{
    public static PhysicsController Instance { get; protected set; }

    public static event Action<PhysicBody, PhysicBody> OnTriggerDetected;
    public static event Action<CollisionData> OnCollisionCalculated;
    public static event Action<PhysicBody> OnSpaceLimitExcess;
    public static event Action<PhysicBody, PhysicBody> OnFindNewDominantForceBody;
    public static event Action<PhysicBody> OnBodyHasNoDominantForce;

    // Tuning values, loaded and saved by PhysicsConfig.
    public static float TimeFactor { get; set; } = 1f;
    public static float gravityFactor = 1f;
    /// <summary>A body pulls only within this many of its own sizes.</summary>
    public static float forceMaxDistanceFactor = 20f;
    /// <summary>The largest pull a body can take, per unit of time.</summary>
    public static float maxForceFactor = 50f;
    public static float updateGravityFrequency = 0.02f;
    /// <summary>The highest speed is this over the square root of the mass.</summary>
    public static float maxVelocityByMassFactor = 100f;
    public static float normalizeDistanceFrequency = 0.5f;
    public static float updatePosLerpSpeed = 5f;
    /// <summary>Past this many of its dominant's sizes a body is drawn back toward it.</summary>
    public static float maxDistanceFromDominantFactor = 15f;
    public static float normalizeDistanceSoftFactor = 0.1f;
    /// <summary>The share of its speed a body loses per unit of time.</summary>
    public static float decreaseForceFactor = 0.01f;
    public static float impulseFactor = 1f;
    public static float maxImpulseFactor = 100f;

    public Vector3 spaceCentr = Vector3.zero;
    public float spaceDistanceMax = 1000f;
    public float forceDistanceMax = 500f;

    public bool EnableSpaceLimit { get; set; } = true;
    public bool PositionLerpCorrection { get; set; }

    /// <summary>
    /// Static, so bodies can register before any controller exists and the list is shared by all
    /// instances.
    /// </summary>
    private static readonly List<PhysicBody> _bodies = new List<PhysicBody>();
    /// <summary>
    /// Keyed by the body's hash; holds each body's last strongest puller, so the dominant events
    /// fire only on a change.
    /// </summary>
    private readonly Dictionary<int, PhysicBody> _dominants = new Dictionary<int, PhysicBody>();
    /// <summary>
    /// Pair keys that overlapped at the previous gravity step, so a pair strikes only when contact
    /// begins.
    /// </summary>
    private readonly HashSet<long> _contacts = new HashSet<long>();
    private float _gravityTime;
    private float _normalizeTime;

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

    public static void AddBody(PhysicBody body)
    {
        // A body registers once even if enabled again.
        if (!_bodies.Contains(body))
            _bodies.Add(body);
    }

    public static void RemoveBody(PhysicBody body)
    {
        _bodies.Remove(body);
    }

    /// <summary>
    /// The bodies in play: layouts are left out.
    /// </summary>
    public PhysicBody[] GetPhysicBodies()
    {
        // Unity's null check also removes bodies whose objects were destroyed.
        _bodies.RemoveAll(b => b == null);
        return _bodies.FindAll(b => b.Obj != null && !b.Obj.IsLayout).ToArray();
    }

    public Vector2 GetTotalForce(PhysicBody body)
    {
        PhysicBody dominant;
        return GetTotalForce(body, GetPhysicBodies(), out dominant);
    }

    private Vector2 GetTotalForce(PhysicBody body, PhysicBody[] bodies, out PhysicBody dominant)
    {
        Vector2 total = Vector2.zero;
        float strongest = 0f;
        dominant = null;
        foreach (PhysicBody other in bodies)
        {
            // Only a higher force level pulls, so bodies of equal level never attract each other.
            if (other == body || other.ForceLevel <= body.ForceLevel)
                continue;
            Vector2 offset = other.transform.position - body.transform.position;
            float distance = offset.magnitude;
            float reach = Mathf.Min(forceDistanceMax, other.GetSize() * forceMaxDistanceFactor);
            if (distance <= 0f || distance > reach)
                continue;
            // Within the two radii the pull stays as at their touching distance.
            float touching = (other.GetSize() + body.GetSize()) / 2f;
            // Sizes 2 and 4 give touching 3; at distance 1, r stays 3, so the pull does not
            // explode as the centres meet.
            float r = distance > touching ? distance : touching;
            float force = gravityFactor * other.Mass / (r * r);
            total += offset / distance * force;
            if (force > strongest)
            {
                strongest = force;
                dominant = other;
            }
        }
        // Caps the summed pull, not each body's share.
        if (total.magnitude > maxForceFactor)
            total = total.normalized * maxForceFactor;
        return total;
    }

    public override void UpdateMe()
    {
        float dt = Time.deltaTime * TimeFactor;
        PhysicBody[] bodies = GetPhysicBodies();
        // Moving runs every frame; the forces change only on a full step below.
        MoveBodies(bodies, dt);
        _gravityTime += dt;
        if (_gravityTime < updateGravityFrequency)
            return;
        // With frames of 0.016 and a frequency of 0.02, the second frame gives a step of 0.032, so
        // no game time is lost.
        float step = _gravityTime;
        _gravityTime = 0f;
        _normalizeTime += step;
        // Drawing far bodies back happens only every normalizeDistanceFrequency of game time.
        bool normalize = _normalizeTime >= normalizeDistanceFrequency;
        if (normalize)
            _normalizeTime = 0f;
        foreach (PhysicBody body in bodies)
            ApplyGravity(body, bodies, step, normalize);
        DetectContacts(bodies);
    }

    private void MoveBodies(PhysicBody[] bodies, float dt)
    {
        foreach (PhysicBody body in bodies)
        {
            // Mass 100 gives a top speed of 100 / 10 = 10; a mass below 1 counts as 1, so light
            // bodies are not sped up without end.
            float maxSpeed = maxVelocityByMassFactor / Mathf.Sqrt(body.Mass > 1f ? body.Mass : 1f);
            if (body.ActingForce.magnitude > maxSpeed)
                body.SetForce(body.ActingForce.normalized * maxSpeed);
            if (!body.IsStay)
                body.SetForce(body.ActingForce * (1f - Mathf.Clamp01(decreaseForceFactor * dt)));
            // ActingMove is also scaled by updatePosLerpSpeed, unlike ActingForce.
            Vector3 move = (Vector3)(body.ActingForce * dt) + body.ActingMove * (updatePosLerpSpeed * dt);
            if (PositionLerpCorrection && body.CorrectionForce != Vector3.zero)
            {
                // Uses up the correction a share at a time, so it is spread over several frames.
                Vector3 correction = body.CorrectionForce * Mathf.Clamp01(updatePosLerpSpeed * dt);
                body.CorrectionForce -= correction;
                move += correction;
            }
            body.transform.position += move;
            // Fires on every frame the body stays outside the limit, not only once.
            if (EnableSpaceLimit && (body.transform.position - spaceCentr).magnitude > spaceDistanceMax)
                OnSpaceLimitExcess?.Invoke(body);
        }
    }

    private void ApplyGravity(PhysicBody body, PhysicBody[] bodies, float step, bool normalize)
    {
        PhysicBody dominant;
        // The pull is an acceleration: times the step it adds to the velocity.
        body.AddForce(GetTotalForce(body, bodies, out dominant) * step);
        int key = body.GetHashCode();
        PhysicBody last;
        _dominants.TryGetValue(key, out last);
        if (dominant != null && dominant != last)
        {
            _dominants[key] = dominant;
            OnFindNewDominantForceBody?.Invoke(body, dominant);
        }
        else if (dominant == null && _dominants.Remove(key))
        {
            OnBodyHasNoDominantForce?.Invoke(body);
        }
        if (normalize && dominant != null)
        {
            Vector2 offset = dominant.transform.position - body.transform.position;
            // The pull back grows with distance, like a soft spring toward the dominant.
            if (offset.magnitude > dominant.GetSize() * maxDistanceFromDominantFactor)
                body.AddForce(offset.normalized * normalizeDistanceSoftFactor * offset.magnitude * step);
        }
    }

    /// <summary>
    /// Overlapping pairs are triggers every update; a pair that comes into contact while closing in
    /// strikes once, and each body is pushed away by its share of the impulse.
    /// </summary>
    private void DetectContacts(PhysicBody[] bodies)
    {
        HashSet<long> contacts = new HashSet<long>();
        for (int i = 0; i < bodies.Length; i++)
        {
            for (int j = i + 1; j < bodies.Length; j++)
            {
                PhysicBody a = bodies[i];
                PhysicBody b = bodies[j];
                if (a == null || b == null)
                    continue;
                Vector3 offset = b.transform.position - a.transform.position;
                // Bodies overlap when their centres are closer than the sum of their half sizes.
                if (offset.magnitude >= (a.GetSize() + b.GetSize()) / 2f)
                    continue;
                // The key holds a's hash in the high half; it depends on the order the pair has in
                // the array.
                long key = ((long)a.GetHashCode() << 32) ^ (uint)b.GetHashCode();
                contacts.Add(key);
                OnTriggerDetected?.Invoke(a, b);
                // A strike only on the step the contact begins; triggers go on each step.
                if (!_contacts.Contains(key) && a != null && b != null)
                    Strike(a, b, offset);
            }
        }
        // Pairs no longer overlapping drop out, so they can strike again on the next contact.
        _contacts.Clear();
        _contacts.UnionWith(contacts);
    }

    private void Strike(PhysicBody a, PhysicBody b, Vector3 offset)
    {
        // Exactly matching centres give no direction, so up is used.
        Vector2 normal = offset.magnitude > 0f ? (Vector2)offset.normalized : Vector2.up;
        Vector2 relative = a.ActingForce - b.ActingForce;
        // A positive value means the bodies are closing along the line between them; separating
        // pairs do not strike.
        float closing = relative.x * normal.x + relative.y * normal.y;
        if (closing <= 0f)
            return;
        float impulse = Mathf.Min(closing * impulseFactor, maxImpulseFactor);
        float totalMass = a.Mass + b.Mass > 0f ? a.Mass + b.Mass : 1f;
        // Each body takes the share of the other's mass: masses 1 and 3 with impulse 8 give a 6
        // and b 2.
        float[] impulses = { impulse * b.Mass / totalMass, impulse * a.Mass / totalMass };
        // a is pushed away from b, and b away from a.
        Vector3[] directions = { -(Vector3)normal, normal };
        float[] velocities = { a.ActingForce.magnitude, b.ActingForce.magnitude };
        a.AddForce((Vector2)directions[0] * impulses[0]);
        b.AddForce((Vector2)directions[1] * impulses[1]);
        // The contact point divides the offset in the ratio of the sizes.
        Vector3 point = a.transform.position + offset * (a.GetSize() / (a.GetSize() + b.GetSize()));
        OnCollisionCalculated?.Invoke(new CollisionData(new[] { a, b }, point, impulses, velocities, directions));
    }

    /// <summary>
    /// -1 for an object that is not held, null included.
    /// </summary>
    public int GetObjectArrayId(PhysicObject obj)
    {
        // The index is into the filtered array, which is what the next and previous lookups walk.
        return obj == null ? -1 : Array.IndexOf(GetPhysicBodies(), obj.Body);
    }

    public PhysicObject GetRandomObject()
    {
        PhysicBody[] bodies = GetPhysicBodies();
        // The integer Random.Range leaves out its upper bound, so every index is valid.
        return bodies.Length > 0 ? bodies[UnityEngine.Random.Range(0, bodies.Length)].Obj : null;
    }

    public PhysicObject GetRandomObject(PlayObjectType type, TeamClass teamClass)
    {
        PhysicBody[] bodies = Array.FindAll(GetPhysicBodies(), b => IsOf(b, type, teamClass));
        return bodies.Length > 0 ? bodies[UnityEngine.Random.Range(0, bodies.Length)].Obj : null;
    }

    public PhysicObject GetNextObject(int index)
    {
        return Step(index, 1, b => true);
    }

    public PhysicObject GetNextObject(int index, PlayObjectType type, TeamClass teamClass)
    {
        return Step(index, 1, b => IsOf(b, type, teamClass));
    }

    public PhysicObject GetPrevObject(int index)
    {
        return Step(index, -1, b => true);
    }

    public PhysicObject GetPrevObject(int index, PlayObjectType type, TeamClass teamClass)
    {
        return Step(index, -1, b => IsOf(b, type, teamClass));
    }

    private static bool IsOf(PhysicBody body, PlayObjectType type, TeamClass teamClass)
    {
        return body.Obj.Type == type && body.Obj.team.TeamClass == teamClass;
    }

    /// <summary>
    /// The first body after (or before) index that matches, going round the array.
    /// </summary>
    private PhysicObject Step(int index, int direction, Predicate<PhysicBody> match)
    {
        PhysicBody[] bodies = GetPhysicBodies();
        // The index itself is checked last; an empty array skips the loop and returns null with no
        // modulo by zero.
        for (int i = 1; i <= bodies.Length; i++)
        {
            // Wraps both ways: length 5, index 0, direction -1 gives ((-1 % 5) + 5) % 5 = 4.
            int id = ((index + i * direction) % bodies.Length + bodies.Length) % bodies.Length;
            if (match(bodies[id]))
                return bodies[id].Obj;
        }
        return null;
    }
}
