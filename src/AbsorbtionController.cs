/*
 * Runs absorption between physics objects. Each trigger reported by PhysicsController goes through
 * CheckAbsorbtion, which sorts the pair into heavier and lighter and may start one absorption per
 * direction. Each started direction gets an AbsorbtionData entry in _absorbtionsCurrent, fires
 * OnNewAbsorbtionStarted and runs AbsorbCoroutine. That coroutine moves mass from donar to
 * absorber until the pair separates or the donar is gone, emptied or no longer absorbable; it then
 * removes the entry and fires OnAbsorbtionEnded. Objects split off by DamageController are kept
 * out of absorption for ignoreAbsorbtionStartTime.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the state of one direction of an absorption. The controller's coroutine writes its
/// distance and mass fields every tick, and the event listeners that receive it read them.
/// </summary>
public class AbsorbtionData{

	public PhysicObject donar { get; set; }
	public PhysicObject absorber { get; set; }
    public float totalAbsorbedMass { get; set; }

    /// <summary>
    /// Holds the mass taken in the latest tick and is set before donar.AbsorbMass receives this
    /// data; totalAbsorbedMass is the running sum of these values.
    /// </summary>
    public float lastAbsorbedMass { get; set; }
    public float curDistance { get; set; }
    /// <summary>
    /// Holds the distance divided by the mean x scale of both objects: a distance of 3.6 with
    /// scales 2 and 4 gives 1.2. The coroutine stores the ratio from the previous tick, not from
    /// the current frame.
    /// </summary>
    public float distanceAspect { get; set; }

    public AbsorbtionData donatorAbsorbtionData = null;

    public AbsorbtionData(PhysicObject donar, PhysicObject absorber){
		this.donar = donar;
		this.absorber = absorber;
        totalAbsorbedMass = 0;
        this.donatorAbsorbtionData = null;
    }
	
	/// <summary>
	/// Combines both hashes in order, so (A, B) and (B, A) give two keys: each direction of a pair
	/// has its own dictionary entry, and ending one leaves the other's.
	/// </summary>
	public override int GetHashCode(){
		return HashCode.Combine (donar.GetHashCode (), absorber.GetHashCode ());
	}

    /// <summary>
    /// Matches by hash code, so any object whose GetHashCode equals the donar's or the absorber's
    /// counts as contained.
    /// </summary>
    public bool Contains(PhysicObject obj){
        return Contains(obj.GetHashCode());
    }

    public bool Contains(int code){
        return donar.GetHashCode() == code || absorber.GetHashCode() == code;
    }

    /// <summary>
    /// Lists donar and then absorber, followed by the objects of the linked data, gathered
    /// recursively; duplicates are kept.
    /// </summary>
    public List<PhysicObject> GetCollection(){
        List < PhysicObject > resultList = new List<PhysicObject>();
        resultList.Add(donar);
        resultList.Add(absorber);
        if (donatorAbsorbtionData != null)
            resultList.AddRange(donatorAbsorbtionData.GetCollection());
        return resultList;
    }

}

public class AbsorbtionController : ControllerBase
{
    public static float minImpulseToGetDamage = 16f;

    // here the distance to be used will be set
    [Range (1f, float.MaxValue)]
    public static float absorbDistanceBonusFactor = 2.6f;

    // factor of absorption mass
    public static float absorbtionForceFactor = 0.1f;

    // frequency absorption
    public static float absorbtionFrequency = 0.2f;

	// here a number of absordtions are stored
	private Dictionary<int, AbsorbtionData> _absorbtionsCurrent = new Dictionary<int, AbsorbtionData>();

    // here the critical distance rate is used
    [SerializeField]
    [Range(0.01f, 1f)]
    public float criticalDistanceRate = 0.1f;

    // Here the time in seconds is set, for which the thrown plays will not be absorbed after they are torn.
    [SerializeField]
    private float ignoreAbsorbtionStartTime = 2f;

    private bool _enableAbsorbtionDamage = true;

	public AbsorbtionController(){
		Instance = this;
	}

    public static Action < AbsorbtionData > OnNewAbsorbtionStarted;

    public static Action <AbsorbtionData> OnAbsorbtionEnded;

	public static AbsorbtionController Instance { get; protected set; }

    public bool IsEnableAbsorbtionDamage{
        get
        {
            return _enableAbsorbtionDamage;
        }
    }

    /// <summary>
    /// If Instance is null, the lifted multiplication yields null and the method returns false.
    /// Otherwise a distance of 0.15 against a critical distance of 0.2 returns true.
    /// </summary>
    public static bool IsCriticalDistance(PhysicObject absorber, float distance){
        float? criticalDist = Instance?.criticalDistanceRate * absorber.Body.GetSize() / 2;
        if (criticalDist != null && distance <= criticalDist)
            return true;
        return false;
    }

    /// <summary>
    /// Scans every entry, so a pair that is absorbing in either direction, or in both, is reported
    /// as acting.
    /// </summary>
    public bool IsActingAbsorbtion(PhysicObject obj1, PhysicObject obj2){
        int hash1 = obj1.GetHashCode();
        int hash2 = obj2.GetHashCode();
        foreach (KeyValuePair<int, AbsorbtionData> keyValue in _absorbtionsCurrent) {
            if (keyValue.Value != null && keyValue.Value.Contains(hash1) && keyValue.Value.Contains(hash2))
                return true;
        }
        return false;
    }

    public bool ObjectInAbsorbtion(PhysicObject obj){
        int hash = obj.GetHashCode();
        foreach (KeyValuePair<int, AbsorbtionData> keyValue in _absorbtionsCurrent) {
            if (keyValue.Value != null && keyValue.Value.Contains(hash))
                return true;
        }
        return false;
    }

	protected override void Awake ()
	{
		base.Awake ();
		Instance = this;
	}

    // Use this for initialization
    void Start()
    {

    }

    public override void EnableController()
    {
        PhysicsController.OnTriggerDetected += CheckAbsorbtion;
        // The split event is subscribed only when DamageController already exists at enable time;
        // DisableController removes both handlers under the same check.
        if (DamageController.Instance != null) DamageController.Instance.OnSplitNewObject += StartIgnoreAbsorbtionTimer;
        base.EnableController();
    }

    public override void DisableController()
    {
        PhysicsController.OnTriggerDetected -= CheckAbsorbtion;
        if (DamageController.Instance != null) DamageController.Instance.OnSplitNewObject -= StartIgnoreAbsorbtionTimer;
        base.DisableController();
    }

    protected override void OnDestroy(){
		base.OnDestroy ();
		Instance = null;
	}

    public void EnableAbsorbtionDamage(bool enable){
        _enableAbsorbtionDamage = enable;
    }

	protected virtual void CheckAbsorbtion(PhysicBody body1, PhysicBody body2){
        if (!IsEnabled)
            return;
        // Only objects whose runtime type is a subclass of PhysicObject pass; an instance of
        // exactly PhysicObject returns here.
        if (!body1.Obj.GetType().IsSubclassOf(typeof(PhysicObject)) || !body2.Obj.GetType().IsSubclassOf(typeof(PhysicObject))) return;
        PhysicObject obj1 = body1.Obj;
        PhysicObject obj2 = body2.Obj;
        // Because && binds before ||, this returns when neither object can absorb or when neither
        // can be absorbed.
        if (!obj1.CanAbsorb && !obj2.CanAbsorb || !obj1.CanBeAbsorbed && !obj2.CanBeAbsorbed) return;

        // Repeated triggers during a running absorption of this pair, in either direction, start
        // nothing new.
        if (IsActingAbsorbtion(obj1, obj2))
            return;

		// With equal masses, obj2 becomes heavyObj and obj1 becomes lightObj.
		PhysicObject heavyObj = obj1.Body.Mass > obj2.Body.Mass? obj1: obj2;
		PhysicObject lightObj = (heavyObj.GetHashCode () == obj2.GetHashCode ())? obj1: obj2;

        //Check absorbtion for heavy object
        if (heavyObj.CanAbsorb && lightObj.CanBeAbsorbed)
        {
            StartAbsorbtion(lightObj, heavyObj);
        }

        //Check absorbtion for light object
        if (lightObj.CanAbsorb && !lightObj.AbsorbOnlySmaller && heavyObj.CanBeAbsorbed)
        {
            StartAbsorbtion(heavyObj, lightObj);
        }
	}

	protected virtual void StartAbsorbtion(PhysicObject donar, PhysicObject Absorber){
		AbsorbtionData data = new AbsorbtionData (donar, Absorber);

		if (_absorbtionsCurrent.ContainsKey (data.GetHashCode())) {
			_absorbtionsCurrent.Remove (data.GetHashCode());
		}

		_absorbtionsCurrent.Add(data.GetHashCode(), data);
		if (OnNewAbsorbtionStarted != null) OnNewAbsorbtionStarted.Invoke(data);
		StartCoroutine(AbsorbCoroutine(data));
	}
	
	IEnumerator AbsorbCoroutine(AbsorbtionData data){
		PhysicObject absorber = data.absorber;
		PhysicObject donar = data.donar;
		// Starting values: scales 2 and 4 give a normalDistance of 3; with an AbsorbDistanceFactor
		// of 1.5 that makes a mergeDistance of 4.5, and a distance of 3.6 gives a distanceAspect
		// of 1.2.
		float curDistance = (donar.Body.ThisTransform.position - absorber.Body.ThisTransform.position).magnitude;
		float normalDistance = (donar.Body.ThisTransform.localScale.x + absorber.Body.ThisTransform.localScale.x) /2;
        float mergeDistance = normalDistance * absorber.AbsorbDistanceFactor;
		float distanceAspect = curDistance/normalDistance;

		float frequencyTime = absorbtionFrequency;
        float absorbedMass = 0f;

		// The distance tested here was measured in the previous frame, so the loop ends on the
		// frame after the pair moves beyond mergeDistance.
		while (donar != null && absorber != null && donar.CanBeAbsorbed && curDistance <= mergeDistance && donar.Body.Mass > 0f) {

			curDistance = (donar.Body.ThisTransform.position - absorber.Body.ThisTransform.position).magnitude;
            data.curDistance = curDistance;
            data.distanceAspect = distanceAspect;

            // set time to 0 if distance is critical
            if (IsCriticalDistance(absorber, curDistance))
            {
                frequencyTime = 0f;
            }
            // if time is out, than continue merging
            if (frequencyTime <= 0f)
            {
				// Recomputed because transfers change the objects' scales through
				// UpdateSizeRelativeToMass, and that moves both thresholds.
				normalDistance = (donar.Body.ThisTransform.localScale.x + absorber.Body.ThisTransform.localScale.x) / 2;
                mergeDistance = normalDistance * absorber.AbsorbDistanceFactor;
				distanceAspect = curDistance / normalDistance;
                // default frequency points, maybe it will be more adaptive
                frequencyTime = absorbtionFrequency;

                // to satisfy the smaller distance and absorb the object completely
                if (IsCriticalDistance(absorber, curDistance))
                {
                    absorbedMass = donar.Body.Mass;
                }
                else{
                    // An absorber mass of 100, a factor of 0.1 and a rate of 1 give 10 * 0.1 * 1 =
                    // 1 unit of mass per tick.
                    absorbedMass = Mathf.Sqrt(absorber.Body.Mass) * absorbtionForceFactor * absorber.AbsorbtionRate;
                }

                // check if absorbed mass isn`t large mass
                if (absorbedMass > donar.Body.Mass){
                    absorbedMass = donar.Body.Mass;
                }
                // These values are recorded even when absorption damage is disabled, so the totals
                // grow without any mass moving.
                data.lastAbsorbedMass = absorbedMass;
                data.totalAbsorbedMass +=absorbedMass;

                // With damage disabled this loop moves no mass, so only the distance and flag
                // checks, or a mass change made elsewhere, end it.
                if (IsEnableAbsorbtionDamage)
                {
                    donar.AbsorbMass(data);
                    absorber.Body.Mass += absorbedMass;
                    // update psic size
                    absorber.Body.UpdateSizeRelativeToMass();
                }

			}

			frequencyTime -= Time.deltaTime * PhysicsController.TimeFactor;
			yield return null;
		}

		// Removal is by this direction's key, so the reverse direction's entry stays while it runs.
		if (_absorbtionsCurrent.ContainsKey (data.GetHashCode())) {
			_absorbtionsCurrent.Remove (data.GetHashCode());
		}
        if (OnAbsorbtionEnded != null) OnAbsorbtionEnded.Invoke(data);
		yield return null;
	}

    /// <summary>
    /// Saves both flags, clears them, and runs the restore timer on Instance.
    /// </summary>
    public void StartIgnoreAbsorbtionTimer(PhysicObject obj){
        bool canAbsorbOriginal = obj.CanAbsorb;
        bool canBeAbsorbedOriginal = obj.CanBeAbsorbed;
        obj.CanAbsorb = false;
        obj.CanBeAbsorbed = false;
        Instance.StartCoroutine(Instance.IgnoreAbsorbtionTimer(obj, canAbsorbOriginal, canBeAbsorbedOriginal));
    }

    IEnumerator IgnoreAbsorbtionTimer(PhysicObject obj, bool canAbsorbOriginal, bool canBeAbsorbedOriginal){
        float time = ignoreAbsorbtionStartTime;
        while (time > 0f)
        {
            time -= Time.deltaTime * PhysicsController.TimeFactor;
            yield return null;
        }

        // The object may have been destroyed during the wait; Unity's null check then skips the
        // restore.
        if (obj != null)
        {
            obj.CanAbsorb = canAbsorbOriginal;
            obj.CanBeAbsorbed = canBeAbsorbedOriginal;
        }
        yield return null;
    }
}
