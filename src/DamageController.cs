/*
 * Turns physics collisions into damage and splitting. While enabled it listens for calculated
 * collisions and for bodies reaching null mass. Damage is worked out for each direction of a
 * collision and applied to the receiving object. A large enough hit splits the receiver, spawning
 * Star pieces that are immune to damage for a while. Tuning values are static and shared by every
 * instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageController : ControllerBase
{
    static public DamageController Instance { get; protected set; }

    public static int pieceCountMin=1;
    /// <summary>
    /// Random.Range on ints excludes the maximum, so with 1 and 3 a split makes one or two pieces.
    /// </summary>
    public static int pieceCountMax=3;
    public static float minMassToSplit=25;
    [Range(0, 100)]
    public static float minSplitMassPercent=40;
    [Range(0, 100)]
    public static float percentOfDestroyMass=40;

    public static float impulseRate=0.08f;
    public static float damageRate=3.2f;
    public static float minImpulseToTakeDamage=6;
    public static float minImpulseToSplit=16;
    [Range(0, 100)]
    public static float saveImpulsePercent=55;

    //Object ignore damage, when object is new
    public static float ignoreDamageStartTime = 3;

    //****editor
    public bool friendlyFire=true; 

    [SerializeField]
    private bool _damageIsEnabled=true;
    [SerializeField]
    private bool _autoDestroyAtNullMass = true;
    [SerializeField]
    private bool _splitObjects = true;

    /// <summary>
    /// Public delegate fields, so any caller can replace them as well as add to them.
    /// </summary>
    public System.Action<PhysicBody, PhysicBody> OnBodyGetDamage;
    public System.Action<SplitData> OnCreateNewSplit;
    public System.Action<PhysicObject> OnSplitNewObject;

    //*** class
    public DamageController()
    {
        Instance = this;
    }

    public bool DamageIsEnabled
    {
        get { return _damageIsEnabled; }
    }

    public bool SplitObjects
    {
        get { return _splitObjects; }
    }

    public bool AutoDestroyAtNullMass
    {
        get { return _autoDestroyAtNullMass; }
    }

    static public float Damage(float impulse)
    {
        // For example, an impulse of 25 gives 25 × 3.2 = 80.
        return impulse * damageRate;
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
        PhysicsController.OnCollisionCalculated += CheckCollisionDamage;
        PhysicBody.OnNullMass += DestroyPlayObject;
        base.EnableController();
    }

    public override void DisableController()
    {
        PhysicsController.OnCollisionCalculated -= CheckCollisionDamage;
        PhysicBody.OnNullMass -= DestroyPlayObject;
        base.DisableController();
    }

    public void EnableDamage(bool enable)
    {
        _damageIsEnabled = enable;
    }

    public void DestroyPlayObject(PhysicBody body)
    {
        // Null mass destroys the owning object only when auto-destroy is on.
        if (!AutoDestroyAtNullMass)
        {
            return;
        }

        PhysicObject obj = body.Obj;
        if (obj == null)
        {
            return;
        }

        obj.Destroy();
    }

    public void SetAutoDestroyAtNullMass(bool value)
    {
        _autoDestroyAtNullMass = value;
    }

    public void EnableSplitObjects(bool enable)
    {
        _splitObjects = enable;
    }

    protected virtual void CheckCollisionDamage(CollisionData collision)
    {
        if (!DamageIsEnabled || !IsEnabled)
            return;

        // IsSubclassOf is strict, so objects whose type is exactly PhysicObject are ignored here.
        if (!collision.body [0].Obj.GetType ().IsSubclassOf (typeof(PhysicObject)) ||
		    !collision.body [1].Obj.GetType ().IsSubclassOf (typeof(PhysicObject)))
        {

            return;
        }

        PhysicObject sender = collision.body[0].Obj;
        PhysicObject receiver = collision.body[1].Obj;

        if (!friendlyFire && sender.team.Id == receiver.team.Id)
        {
            return;
        }

        // Nothing happens when neither side can deal damage or neither side can take it.
        if ((!sender.CanDestruct && !receiver.CanDestruct) || (!sender.CanBeDestructed && !receiver.CanBeDestructed))
        {
            return;
        }

        DamageData[] newDamages = new DamageData[2];

        // Slot 0 holds damage to the receiver, scaled by the sender's mass. For impulses 2 and 3
        // with a sender mass of 16: 5 × (1 + 4) = 25, Damage gives 80, and × 0.08 gives 6.4.
        if (receiver.CanBeDestructed  &&  sender.CanDestruct)
        {
            //check sender immune
            float impulse = Damage((collision.impulseToBody[0] + collision.impulseToBody[1])  *  (1 + Mathf.Sqrt(collision.body [0].Mass))) * impulseRate;
            if (impulse>0)
            {
                newDamages[0] = CreateNewDamage(collision, impulse, 0, 1);
            }
        }

        // Slot 1 is the reverse direction, scaled by the receiver's mass.
        if (sender.CanBeDestructed && receiver.CanDestruct)
        {
            //check receiver immune
            float impulse = Damage((collision.impulseToBody[0] + collision.impulseToBody[1]) * (1 + Mathf.Sqrt(collision.body[1].Mass))) * impulseRate;
            if (impulse > 0)
            {
                newDamages[1] = CreateNewDamage(collision, impulse, 1, 0);
            }
        }

        for (int i = 0; i < newDamages.Length; i++)
        {
            DamageData damage = newDamages[i];
            // Damages below 1 are dropped entirely.
            if (damage != null && damage.totalDamage>=1)
            {
                PhysicObject receiverObj = damage.receiver;
                receiverObj.GetDamage(damage);
                // Splitting needs at least 25 of mass set aside for splitting.
                if (SplitObjects && receiverObj!=null && damage.splitMass >= minMassToSplit)
                {
                    // A split share that leaves no mass kills the receiver, by the hit's sender.
                    if (receiverObj.Body.Mass <= damage.splitMass)
                        receiverObj.Kill(damage.sender, ObjectKillType.Destroy, false);
                    // Pieces always spawn as Star at the contact point and carry the saved force.
                    SplitData splitData = Split(damage.receiver.Body, PlayObjectType.Star, damage.splitMass, collision.point, damage.force);
                    if (OnCreateNewSplit != null)
                        OnCreateNewSplit(splitData);
                }
            }
        }
    }

    protected virtual DamageData CreateNewDamage(CollisionData data, float impulse, int senderIndex, int receiverIndex)
    {
        PhysicObject sender = data.body[senderIndex].Obj;
        PhysicObject receiver = data.body[receiverIndex].Obj;

        // Impulses of 6 or less do no damage. Larger ones are divided by the receiver's density,
        // and a sender speed of 4 then multiplies the result by 1 + 2 = 3.
        float totalDamage=impulse > minImpulseToTakeDamage ? impulse / receiver.Body.Density : 0;
        if(data.bodyActualVelocity[senderIndex] > 0f)
        {
            totalDamage *= 1 + Mathf.Sqrt(data.bodyActualVelocity[senderIndex]);
        }

        bool needSplit = receiver.Body.Mass >= minMassToSplit && totalDamage >= minImpulseToSplit;

        // For example, total damage 50 on a receiver of mass 100 splits, since 100 ≥ 25 and 50 ≥
        // 16. Then 20 destroys mass, 80 is left, and the remaining 30 goes to splitting because it
        // does not exceed 80.
        float damageToDestroying = needSplit ? totalDamage / 100f * percentOfDestroyMass : totalDamage;

        float massLeftAfterFirstCalc = receiver.Body.Mass - damageToDestroying;
        float damageForSplitting = 0;
        if(needSplit)
        {
            damageForSplitting = totalDamage - damageToDestroying;
            if(damageForSplitting > massLeftAfterFirstCalc)
            {
                damageForSplitting = massLeftAfterFirstCalc > 0 ? massLeftAfterFirstCalc : 0;
            }
        }

        // For example, a sender speed of 10 gives a saved force of 5.5.
        float forceToSave = data.bodyActualVelocity[senderIndex] / 100 * saveImpulsePercent;
        return new DamageData(sender, receiver, forceToSave, totalDamage, damageToDestroying, damageForSplitting);
    }

    protected virtual SplitData Split(PhysicBody body, PlayObjectType type, float mass, Vector3 spawnPoint, float force)
    {
        if(mass <= 0f){
            Debug.Log("incorrect mass: " + mass);
            return null;
        }

        // A split can never take more than the body currently has.
        if(mass > body.Mass){
            mass = body.Mass;
        }

        Debug.Log("Split mass: " + mass);

        int count= Random.Range (pieceCountMin, pieceCountMax);
        PhysicBody [] bodies = new PhysicBody[count];

        float totalMass = mass;
        // For example, with a mass of 30 and two pieces, each piece gets between 6 and 15, capped
        // by whatever mass remains.
        float massPartMax = mass / count;
        for (int i = 0; i < count; i++)
        {
            if(body == null){
                break;
            }
            
            float spawnMass = Random.Range (massPartMax/100*minSplitMassPercent, massPartMax);
            if (spawnMass > totalMass){
                spawnMass = totalMass;
            }
            totalMass -= spawnMass;

            // Pieces reuse the parent's skin and team.
            Skin skin = SkinController.Instance.GetSkin (body.Obj.Skin.Id);

			PhysicObject obj=Spawner.SpawnPhysicObject (type, body.Obj.team, skin, spawnPoint, spawnMass, true);
			obj.team = body.Obj.team;
            // New pieces neither deal nor take damage until the timer ends.
            StartIgnoreDamageTimer(obj);

            bodies[i] = obj.Body;

            // The random direction lies in the xy plane. The push is √mass / 3 plus the saved
            // force, so a piece of mass 9 gets 1 + force.
            Vector3 randDirection = new Vector3(Random.Range(-0.999f, 1f), Random.Range(-0.999f, 1f), 0);
            bodies[i].AddForce(randDirection * (Mathf.Sqrt(spawnMass) / 3 + force));
            if (OnSplitNewObject != null)
            {
                OnSplitNewObject(obj);
            }

            if (spawnMass > body.Mass)
            {
                spawnMass = body.Mass;
            }
        }

        if (totalMass < 0)
        {
            totalMass = 0;
        }

        // The body loses the full requested mass, whatever the pieces add up to, and is then
        // resized.
        body.Mass -= mass;
        body.UpdateSizeRelativeToMass();

        return new SplitData(body, spawnPoint, bodies, mass, force);
    }

    public void StartIgnoreDamageTimer(PhysicObject obj)
    {
        obj.CanDestruct = false;
        obj.CanBeDestructed = false;
        // Runs on the singleton, so the timer continues even if this instance is a different one.
        StartCoroutine(Instance.IgnoreDamageTimer(obj));
    }

    private IEnumerator IgnoreDamageTimer(PhysicObject obj)
    {
        float time = ignoreDamageStartTime;
        if (time < 0f)
            time = 0;
        while (time > 0)
        {
            // Counts down in physics-scaled time: 3 seconds at a TimeFactor of 0.5 last 6 real
            // seconds.
            time -= Time.deltaTime * PhysicsController.TimeFactor;
            yield return null;
        }

        // An object destroyed meanwhile compares equal to null in Unity and is skipped.
        if(obj!=null)
        {
            obj.CanDestruct = true;
            obj.CanBeDestructed = true;
        }
        yield return null;
    }

}
