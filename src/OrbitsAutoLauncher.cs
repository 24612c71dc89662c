/*
 * Launches objects from the ObjectCreator on the own selected object, either into orbit around it
 * or toward the selected enemy. The two Try methods read the selection from ObjectsDetectorBase,
 * take the local player and look up the object data named _starSmallName. They then call the
 * virtual CreateNewOrbitObject or AttackObject. Those work out a launch point, direction and
 * impulse, then launch through EnergyController when energy is used, or through ObjectLauncher
 * when it is not.
 */
using UnityEngine;

public class OrbitsAutoLauncher : ControllerBase
{
    [SerializeField]
    private float _energyPercentDecrease = 20.0f;

    // attack
    [SerializeField]
    private float _attackAccuracyOffset = 10f;
    /// <summary>
    /// Scales the attack radius computed in AttackObject; the inspector limits it to 0.5 to 1.
    /// </summary>
    [SerializeField, Range(0.5f, 1.0f)]
    private float _attackRadiusFactor = 0.6f;

    [SerializeField]
    private int _findOrbitTryCount = 100;

    // datas
    [SerializeField]
    protected string _starSmallName = "Star_dwarf_1";

    // getters & setters
    public static OrbitsAutoLauncher Instance { get; protected set; }

    protected override void Awake()
    {
        base.Awake();

        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Clearing only when this is still the instance stops a later-destroyed old instance from
        // wiping a newer one.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    protected override void ConnectToEvents()
    {
        base.ConnectToEvents();
    }

    protected override void DisconnectFromEvents()
    {
        base.DisconnectFromEvents();
    }

    public void TryLaunchNewOrbitObjectLocal()
    {
        var objectsDetectorBase = ObjectsDetectorBase.Instance;
        // Without a detector or an own selection nothing is launched and no error is raised.
        if (objectsDetectorBase == null || objectsDetectorBase.GetOwnSelectedObject() == null)
            return;

        var player = PlayerController.Instance.GetLocalPlayer();
        var creator = objectsDetectorBase.GetOwnSelectedObject().GetComponent<ObjectCreator>();

        if (creator == null)
            return;

        if (player == null)
            return;

        var objData = player.GetConfig().GetCreatableObjectsTemplate().GetObject(_starSmallName);

        CreateNewOrbitObject(player, creator, objData);
    }

    public void TryAttackEnemy()
    {
        var objectsDetectorBase = ObjectsDetectorBase.Instance;
        if (objectsDetectorBase == null || objectsDetectorBase.GetOwnSelectedObject() == null || objectsDetectorBase.GetEnemySelectedObject() == null)
            return;

        var player = PlayerController.Instance.GetLocalPlayer();
        var creator = objectsDetectorBase.GetOwnSelectedObject().GetComponent<ObjectCreator>();

        if (creator == null)
            return;

        if (player == null)
            return;

        var objData = player.GetConfig().GetCreatableObjectsTemplate().GetObject(_starSmallName);

        AttackObject(player, creator, objData, objectsDetectorBase.GetEnemySelectedObject());
    }


    public virtual void CreateNewOrbitObject(Player player, ObjectCreator creator, CreatableObjectData objData, bool useEnergy = true)
    {
        // When energy is used, the player must be able to afford objData first.
        if (useEnergy && !player.CanCreateObject(objData))
        {
            return;
        }

        var scale = PhysicBody.GetStandartScaleByMass(objData.GetMass());

        // The point is chosen with the mass-based scale; IncorrectPoint means no point was found,
        // and the method gives up.
        Vector3 inAreaLaunchPoint = (Vector3)ObjectCreationAreaController.Instance.GetRandomLaunchPointInArea(creator, objData.GetObjectType(), scale);
        if (inAreaLaunchPoint == (Vector3)ObjectCreationAreaController.IncorrectPoint)
        {
            return;
        }

        PhysicObject phObject = objData.CreateLayout(inAreaLaunchPoint);

        // launchDir points from the creator out to the point; rotating it by -90 gives
        // launchNormal, the direction used for the launch.
        var launchDir = (inAreaLaunchPoint - creator.transform.position).normalized;
        var launchNormal = MathExt.RotateVector2((Vector2)launchDir, -90);

        // The impulse is searched between the data's minimum and maximum launch impulse for the
        // object built just above.
        var impulse = MovePrediction.Instance.GetOptimalImpulseToLaunchOnOrbit(phObject, creator.transform.position,
                                                                                        objData.minLaunchImpulse, objData.maxLaunchImpulse, launchNormal,
                                                                                        0.5f, 0.05f, 1.5f);

        if (impulse == MovePrediction.incorrectImpulse)
        {
            return;
        }

        // Either way the launch is built from objData and the computed values, not from phObject.
        if (useEnergy)
            EnergyController.Instance.CreateAndLaunchPhysicObject(player, objData, inAreaLaunchPoint, launchNormal, impulse);
        else
            ObjectLauncher.Launch(player, objData, inAreaLaunchPoint, launchNormal, impulse);
    }

    public virtual void AttackObject(Player player, ObjectCreator creator, CreatableObjectData objData, PhysicObject target, float accuracyOffset = -1.0f, bool useEnergy = true)
    {
        if (objData == null)
        {
            return;
        }

        if (useEnergy && !player.CanCreateObject(objData))
        {
            return;
        }

        float creatorToTargetDistance = (target.transform.position - creator.transform.position).magnitude;
        Vector2 creatorToTargetDir = ((Vector2)(target.transform.position - creator.transform.position)).normalized;
        // The cast truncates, so any offset from -1 down to just above -2 selects the serialized
        // default; -0.5 becomes 0, not -1, and is used as given.
        float offset = (int)accuracyOffset != -1 ? accuracyOffset : _attackAccuracyOffset;

        // Equal to min(area radius, half the distance) times the factor: radius 10, distance 12
        // and factor 0.6 give 3.6; distance 40 gives 6.
        float attackRadius = creator.GetAreaNormalRadius() > creatorToTargetDistance / 2 ? creatorToTargetDistance / 2 * _attackRadiusFactor : creator.GetAreaNormalRadius() * _attackRadiusFactor;
        // Never negative, since attackRadius is at most the area radius; radius 10 and
        // attackRadius 6 give 8.
        float launchRadius = Mathf.Sqrt(creator.GetAreaNormalRadius() * creator.GetAreaNormalRadius() - attackRadius * attackRadius);

        // Attacks always use the maximum launch impulse.
        float launchImpulse = objData.maxLaunchImpulse;

        Vector2 attackPoint = creator.transform.position + (Vector3)(creatorToTargetDir*attackRadius);
        // The launch point moves sideways from attackPoint, to a random side, by 0 to
        // launchRadius, so it lies at most the area radius from the creator (6 and 8 give 10).
        int sideAngle = Random.Range(0, 2) == 0 ? -90 : 90;
        float attackToLaunchDistance = Random.Range(0, launchRadius);
        Vector2 launchPoint = attackPoint + (Vector2)MathExt.RotateVector2(creatorToTargetDir, sideAngle) * attackToLaunchDistance;

        Vector2 launchDir = ((Vector2)target.transform.position - launchPoint).normalized;
        // The aim at the target is turned by the offset to a random side; an offset of 0 leaves it
        // exact.
        float signedOffset = Random.Range(0, 2) == 0 ? offset : -offset;
        Debug.Log("offset: " + offset);
        launchDir = offset != 0 ? (Vector2)MathExt.RotateVector2(launchDir, signedOffset) : launchDir;

        if (useEnergy)
            EnergyController.Instance.CreateAndLaunchPhysicObject(player, objData, launchPoint, launchDir, launchImpulse);
        else
            ObjectLauncher.Launch(player, objData, launchPoint, launchDir, launchImpulse);
    }
}
