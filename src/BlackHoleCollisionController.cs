/*
 * Turns a trigger between two black holes into a delayed blast. The trigger handler records the
 * pair and both holes, spawns charging effects at their midpoint and sends each hole toward the
 * other. After bigBlastCreatingTime, both holes are destroyed, blast effects spawn and a random
 * set of light bodies is pushed away from the midpoint. The records are then cleared and
 * OnCreateNewBigBlast fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BlackHoleCollisionController : ControllerBase {

    public GameObject fx_bigBlustCreatingPref;
    public GameObject fx_bigBlustPref;

    [SerializeField]
    private float minSplitObjects = 8f;
    [SerializeField]
    private float maxSplitObjects = 12f;
    [SerializeField]
    private float bigBlastCreatingTime = 3f;

    [SerializeField]
    private float forceToObjects = 8f;

    [SerializeField]
    private float forceToHoles = 3f;

    [SerializeField]
    private float decreaseHoleForceFactor = 0.3f;

    [SerializeField]
    private float maxObjectMassToGetForce = 30f;

    [SerializeField]
    private int creatingBlustFxCount = 5;
    [SerializeField]
    private int blustFxCount = 5;

    [SerializeField]
    private float chanceToAddForceSmallObjects = 50f;

    /// <summary>
    /// Keys pending pairs by the sum of both body hashes, so A with B and B with A give the same
    /// key.
    /// </summary>
    List<int> bigBlastList = new List<int>();
    // The holes of the blasts being charged: a hole takes part in one blast at a time.
    List<PhysicBody> bigBlastHoles = new List<PhysicBody>();

    public static Action OnPrepareToCreateNewBigBlast;
    public static Action OnCreateNewBigBlast;

    public static BlackHoleCollisionController Instance { get; protected set; }

    protected override void Awake(){
        base.Awake();
        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    protected override void ConnectToEvents()
    {
        PhysicsController.OnTriggerDetected += CheckTriggerEvent;
    }

    protected override void DisconnectFromEvents()
    {
        PhysicsController.OnTriggerDetected -= CheckTriggerEvent;
    }



    /// <summary>
    /// Takes bodies with mass up to maxObjectMassToGetForce, each on a roll of Range(0, 100) &lt;=
    /// chance, so 50 gives 51 in 100. Returns an empty list when the physics controller returns no array.
    /// </summary>
    public List<PhysicBody> GetBodiesToGiveForce(){
        List<PhysicBody> resultList = new List<PhysicBody>();

        PhysicBody[] bodies = PhysicsController.Instance.GetPhysicBodies();
        if (bodies == null)
            return resultList;
        // get all small objects
        for (int i = 0; i < bodies.Length; i++){
            PhysicBody body = bodies[i];
            // Bodies heavier than maxObjectMassToGetForce are never picked, whatever the roll.
            if (body.Mass > maxObjectMassToGetForce)
                continue;
            if (UnityEngine.Random.Range(0, 100) <= chanceToAddForceSmallObjects){
                resultList.Add(body);
            }
        }

        return resultList;
    }

    void CheckTriggerEvent(PhysicBody body1, PhysicBody body2){
        int triggerHash = body1.GetHashCode() + body2.GetHashCode();

        // Both bodies must be black holes, and neither may already belong to a pending blast.
        if( body1.Obj.Type == PlayObjectType.BlackHole && body2.Obj.Type == PlayObjectType.BlackHole &&
            !bigBlastList.Contains(triggerHash) && !bigBlastHoles.Contains(body1) && !bigBlastHoles.Contains(body2) ){
            bigBlastList.Add(triggerHash);
            bigBlastHoles.Add(body1);
            bigBlastHoles.Add(body2);
            StartCreatingNewBigBlast(body1, body2);
        }
    }

    void StartCreatingNewBigBlast(PhysicBody hole1, PhysicBody hole2){
        // The midpoint is computed once here; the blast later happens at this point wherever the
        // holes end up.
        Vector3 blastPoint = (hole1.transform.position + hole2.transform.position) / 2;
        if(fx_bigBlustCreatingPref != null){
            for(int i = 0; i < creatingBlustFxCount; i++){
                GameObject fxCreating = Instantiate(fx_bigBlustCreatingPref, blastPoint, Quaternion.identity);
                Destroy(fxCreating, bigBlastCreatingTime);
            }
        }

        Vector3 dirParam = (hole2.transform.position - hole1.transform.position).normalized;
        // Each hole covers half the gap in bigBlastCreatingTime: a gap of 6 over 3 seconds gives 6
        // / 3 / 2 = 1, which is then divided by updatePosLerpSpeed and TimeFactor.
        float speedParam = (hole2.transform.position - hole1.transform.position).magnitude / bigBlastCreatingTime / 2 / PhysicsController.updatePosLerpSpeed / PhysicsController.TimeFactor;
        hole1.StopMove();
        hole2.StopMove();
        hole1.Move(dirParam, speedParam);
        hole2.Move(-dirParam, speedParam);
        // The callback captures both holes and the starting midpoint.
        StartCoroutine(BigBlastCreatingTimer(delegate {
            CreateBigBlast(hole1, hole2, blastPoint); }));
    }

    void CreateBigBlast(PhysicBody hole1, PhysicBody hole2, Vector3 point){
        int triggerHash = hole1.GetHashCode() + hole2.GetHashCode();

        if (fx_bigBlustPref != null){
            for (int i = 0; i < blustFxCount; i++)
            {
                Instantiate(fx_bigBlustPref, point, Quaternion.identity);
            }
        }

        float holeMass = hole1.Mass + hole2.Mass;

        Destroy(hole1.gameObject);
        Destroy(hole2.gameObject);
        List<PhysicBody> massObjects = GetBodiesToGiveForce();
        foreach (PhysicBody body in massObjects)
        {
            // Pushes each picked body along the direction from the blast point with a length of
            // forceToObjects; converting the Vector3 result to Vector2 drops z.
            Vector2 massForceDir = (body.transform.position - point).normalized * forceToObjects;
            body.AddForce(massForceDir);
        }

        // Clearing the key and both holes lets these holes join later blasts; removing an absent
        // item from a List does nothing.
        if (bigBlastList.Contains(triggerHash))
            bigBlastList.Remove(triggerHash);
        bigBlastHoles.Remove(hole1);
        bigBlastHoles.Remove(hole2);
        if (OnCreateNewBigBlast != null) OnCreateNewBigBlast.Invoke();
    }

    /// <summary>
    /// Counts plain Time.deltaTime, not scaled by TimeFactor, before invoking action.
    /// </summary>
    IEnumerator BigBlastCreatingTimer(Action action){
        float time = bigBlastCreatingTime;
        while(time > 0){
            time -= Time.deltaTime;
            yield return null;
        }

        action();
        yield return null;

    }
}
