using UnityEngine;
using Network;

// Создает заранее подготовленные объекты на основе "подмасок"(skin) и контекста
public class Spawner : OverridableMonoBehaviour
{
    /// <summary>
    /// Only these three prefabs are reachable by type; the layout prefab field is not read by any
    /// method here.
    /// </summary>
    [SerializeField] private PhysicObject starPrefab;
    [SerializeField] private PhysicObject starGiantPrefab;
    [SerializeField] private PhysicObject blackHolePrefab;
    [SerializeField] private PhysicObject objectLayoutPrefab;

    public static Spawner Instance { get; protected set; }

    /// <summary>
    /// Instance is set both at construction and in Awake. OnDestroy clears it, and after that every
    /// static spawn or layout method returns null.
    /// </summary>
    public Spawner()
    {
        Spawner.Instance = this;
    }

    /// <summary>
    /// Returns null for any other type. The type-based spawn and layout methods use the result
    /// without a null check, so only Star, StarGiant and BlackHole may be passed to them.
    /// </summary>
    public PhysicObject GetPrefabByObjectType(PlayObjectType type)
    {
        switch (type)
        {
            case PlayObjectType.Star:
                return starPrefab;

            case PlayObjectType.StarGiant:
                return starGiantPrefab;

            case PlayObjectType.BlackHole:
                return blackHolePrefab;

            default:
                return null;
        }
    }

    /// <summary>
    /// Local spawns raise OnSpawnNewPhysicObject and layouts raise OnSpawnNewPhysicObjectLayout. A
    /// network spawn raises only OnNetwork_SpawnPhysicObject, never OnSpawnNewPhysicObject.
    /// </summary>
    static public event System.Action<PhysicObject> OnSpawnNewPhysicObject;
    static public event System.Action<PhysicObject> OnSpawnNewPhysicObjectLayout;
    static public event System.Action<PhysicObject> OnNetwork_SpawnPhysicObject;

    protected override void Awake()
    {
        base.Awake();

        Spawner.Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Spawner.Instance = null;
    }

    private int objectsCount = 0;
    public float objectStartMass = 10;
    public int objectStartForceLvl = 1;
    public float objectStartActingForce = 10;

    /// <summary>
    /// The skin comes from the team's standard pack, and is null when the team has none. The force
    /// level is always updated here.
    /// </summary>
    static public PhysicObject Network_SpawnPhysicObject(PlayObjectType type, Team team, Vector3 pos, float mass,
        uint objectNetId, bool asLaunch = true)
    {
        if (Instance == null) return null;

        SkinPack skinPack = SkinController.Instance.GetStandartTeamSkinPack(team);
        Skin skin = skinPack != null ? skinPack.GetSkin(type) : null;

        PhysicObject pref = Instance.GetPrefabByObjectType(type);

        GameObject newObjectGO = GameObject.Instantiate(pref.gameObject, pos, Quaternion.identity);
        PhysicObject newObjectPom = newObjectGO.GetComponent<PhysicObject>();
        newObjectPom.Type = type;
        // The team is resolved through TeamController from the requested class and the team the
        // prefab already carries.
        newObjectPom.team = TeamController.UpdateTeam(team.TeamClass, newObjectPom.team);
        newObjectPom.UpdateSkin(skin);

        PhysicBody bodyPom = newObjectGO.GetComponent<PhysicBody>();
        // Mass is set before the force-level and size updates, so both see the final mass.
        bodyPom.Mass = mass;
        ForceLevelController.Instance.UpdateBodyForceLevel(newObjectPom);
        bodyPom.UpdateSizeRelativeToMass();

        // The id comes from the caller, so every peer can tag the same object with the same value.
        NetIdentifier netIdPom = newObjectPom.gameObject.AddComponent<NetIdentifier>();
        netIdPom.SetId(objectNetId);

        // Here the launch notification runs before the spawn event. The positional overload below
        // raises the event first.
        if (asLaunch)
            ObjectLauncher.ForceCall_OnLaunchNewObject(newObjectPom);

        OnNetwork_SpawnPhysicObject?.Invoke(newObjectPom);

        return newObjectPom;
    }

    /// <summary>
    /// The skin is passed in explicitly and no launch notification is sent.
    /// </summary>
    static public PhysicObject SpawnPhysicObject(PlayObjectType type, Team team, Skin skin, Vector3 pos, float mass,
        bool updateForceLevel = true)
    {
        if (Instance == null) return null;

        PhysicObject pref = Instance.GetPrefabByObjectType(type);

        GameObject newObjectGO = GameObject.Instantiate(pref.gameObject, pos, Quaternion.identity);

        PhysicObject newObjectPom = newObjectGO.GetComponent<PhysicObject>();
        newObjectPom.Type = type;
        newObjectPom.team = TeamController.UpdateTeam(team.TeamClass, newObjectPom.team);
        newObjectPom.UpdateSkin(skin);

        PhysicBody bodyPom = newObjectGO.GetComponent<PhysicBody>();
        bodyPom.Mass = mass;

        if (updateForceLevel) ForceLevelController.Instance.UpdateBodyForceLevel(newObjectPom);
        bodyPom.UpdateSizeRelativeToMass();

        OnSpawnNewPhysicObject?.Invoke(newObjectPom);

        return newObjectPom;
    }

    static public PhysicObject SpawnPhysicObject(PlayObjectType type, Team team, Vector3 pos, float mass,
        bool asLaunch = true, bool updateForceLevel = true)
    {
        if (Instance == null) return null;

        SkinPack skinPack = SkinController.Instance.GetStandartTeamSkinPack(team);
        Skin skin = skinPack != null ? skinPack.GetSkin(type) : null;

        PhysicObject pref = Instance.GetPrefabByObjectType(type);

        GameObject newObjectGO = GameObject.Instantiate(pref.gameObject, pos, Quaternion.identity);
        PhysicObject newObjectPom = newObjectGO.GetComponent<PhysicObject>();
        newObjectPom.Type = type;
        newObjectPom.team = TeamController.UpdateTeam(team.TeamClass, newObjectPom.team);
        newObjectPom.UpdateSkin(skin);

        PhysicBody bodyPom = newObjectGO.GetComponent<PhysicBody>();
        bodyPom.Mass = mass;
        if (updateForceLevel) ForceLevelController.Instance.UpdateBodyForceLevel(newObjectPom);
        bodyPom.UpdateSizeRelativeToMass();

        OnSpawnNewPhysicObject?.Invoke(newObjectPom);

        if (asLaunch)
            ObjectLauncher.ForceCall_OnLaunchNewObject(newObjectPom);

        return newObjectPom;
    }

    /// <summary>
    /// A layout gets no team or skin and is flagged IsLayout. The prefab's size factor is copied
    /// before the mass is set.
    /// </summary>
    static public PhysicObject CreateObjectLayout(PlayObjectType type, Vector3 pos, float mass,
        bool updateForceLevel = true)
    {
        if (Instance == null) return null;

        PhysicObject pref = Instance.GetPrefabByObjectType(type);

        GameObject newObjectLayoutGO = GameObject.Instantiate(pref.gameObject);
        newObjectLayoutGO.transform.position = pos;
        newObjectLayoutGO.transform.rotation = Quaternion.identity;

        PhysicObject newObjectLayoutPom = newObjectLayoutGO.GetComponent<PhysicObject>();
        newObjectLayoutPom.Type = type;
        newObjectLayoutPom.IsLayout = true;

        PhysicBody bodyPom = newObjectLayoutGO.GetComponent<PhysicBody>();
        bodyPom.UpdateSizeFactor(pref.Body.GetSizeFactor());
        bodyPom.Mass = mass;

        if (updateForceLevel) ForceLevelController.Instance.UpdateBodyForceLevel(newObjectLayoutPom);
        bodyPom.UpdateSizeRelativeToMass();

        OnSpawnNewPhysicObjectLayout?.Invoke(newObjectLayoutPom);

        return newObjectLayoutPom;
    }

    /// <summary>
    /// No position is set, so the layout appears wherever the prefab's own transform places it.
    /// </summary>
    static public PhysicObject CreateObjectLayout(PlayObjectType type, float mass, bool updateForceLevel = true)
    {
        if (Instance == null) return null;

        PhysicObject pref = Instance.GetPrefabByObjectType(type);

        GameObject newObjectLayoutGO = GameObject.Instantiate(pref.gameObject);
        newObjectLayoutGO.name = "_objectLayout_" + type;
        newObjectLayoutGO.transform.rotation = Quaternion.identity;

        PhysicObject newObjectLayoutPom = newObjectLayoutGO.GetComponent<PhysicObject>();
        newObjectLayoutPom.Type = type;
        newObjectLayoutPom.IsLayout = true;

        PhysicBody bodyPom = newObjectLayoutGO.GetComponent<PhysicBody>();
        bodyPom.Mass = mass;
        if (updateForceLevel) ForceLevelController.Instance.UpdateBodyForceLevel(newObjectLayoutPom);
        bodyPom.UpdateSizeRelativeToMass();

        OnSpawnNewPhysicObjectLayout?.Invoke(newObjectLayoutPom);

        return newObjectLayoutPom;
    }

    /// <summary>
    /// The prefab's own Type is kept rather than overwritten.
    /// </summary>
    static public PhysicObject CreateObjectLayout(PhysicObject pref, Vector3 pos, float mass,
        bool updateForceLevel = true)
    {
        if (Instance == null || pref == null) return null;

        GameObject newObjectLayoutGO = GameObject.Instantiate(pref.gameObject);
        newObjectLayoutGO.transform.position = pos;
        newObjectLayoutGO.name = "_objectLayout_" + pref.Type;
        newObjectLayoutGO.transform.rotation = Quaternion.identity;

        PhysicObject newObjectLayoutPom = newObjectLayoutGO.GetComponent<PhysicObject>();
        newObjectLayoutPom.IsLayout = true;

        PhysicBody bodyPom = newObjectLayoutGO.GetComponent<PhysicBody>();
        bodyPom.Mass = mass;
        if (updateForceLevel) ForceLevelController.Instance.UpdateBodyForceLevel(newObjectLayoutPom);
        bodyPom.UpdateSizeRelativeToMass();

        OnSpawnNewPhysicObjectLayout?.Invoke(newObjectLayoutPom);

        return newObjectLayoutPom;
    }

    static public PhysicObject CreateObjectLayout(PhysicObject pref, float mass, bool updateForceLevel = true)
    {
        if (Instance == null || pref == null) return null;

        GameObject newObjectLayoutGO = GameObject.Instantiate(pref.gameObject);

        newObjectLayoutGO.name = "_objectLayout_" + pref.Type;
        newObjectLayoutGO.transform.rotation = Quaternion.identity;

        PhysicObject newObjectLayoutPom = newObjectLayoutGO.GetComponent<PhysicObject>();
        newObjectLayoutPom.IsLayout = true;

        PhysicBody bodyPom = newObjectLayoutGO.GetComponent<PhysicBody>();
        bodyPom.Mass = mass;
        if (updateForceLevel) ForceLevelController.Instance.UpdateBodyForceLevel(newObjectLayoutPom);
        bodyPom.UpdateSizeRelativeToMass();

        OnSpawnNewPhysicObjectLayout?.Invoke(newObjectLayoutPom);

        return newObjectLayoutPom;
    }

    /// <summary>
    /// Clones the layout object itself, so its current state carries over; IsLayout is then
    /// cleared. When team is omitted, layout.team must not be null, because TeamClass is read from
    /// it. The force level is not updated; only the mass is copied and the size refreshed.
    /// </summary>
    static public PhysicObject SpawnPhysicObject(PhysicObject layout, Team team = null, Skin skin = null,
        bool destroyLayout = true)
    {
        PhysicObject layoutPom = layout;
        if (layoutPom == null) return null;

        Vector3 layoutPos = layout.gameObject.transform.position;
        Quaternion layoutRot = layout.gameObject.transform.rotation;

        if (team == null) team = layout.team;

        if (skin == null)
        {
            SkinPack skPackPom = SkinController.Instance.GetStandartTeamSkinPack(team);
            if (skPackPom != null) skin = skPackPom.GetSkin(layout.Type);
        }

        GameObject newObjectGO = GameObject.Instantiate(layoutPom.gameObject, layoutPos, layoutRot);
        // The hash code only helps tell names apart; it is not guaranteed unique.
        newObjectGO.name = layoutPom.Type + "_" + team.TeamClass + "_" + newObjectGO.GetHashCode();

        PhysicObject newObjectPom = newObjectGO.GetComponent<PhysicObject>();
        newObjectPom.IsLayout = false;
        newObjectPom.team = TeamController.UpdateTeam(team.TeamClass, newObjectPom.team);
        newObjectPom.UpdateSkin(skin);

        PhysicBody bodyPom = newObjectGO.GetComponent<PhysicBody>();
        bodyPom.Mass = layout.Body.Mass;
        bodyPom.UpdateSizeRelativeToMass();

        newObjectPom.EnableAfterSpawnObjects();

        if (destroyLayout)
        {
            // A layout that is not in a loaded scene, such as a prefab asset, is never destroyed.
            // Unity defers Destroy, so the layout still exists while the event handlers run.
            if (layout.gameObject.scene.IsValid())
                Destroy(layout.gameObject);
        }

        OnSpawnNewPhysicObject?.Invoke(newObjectPom);

        return newObjectPom;
    }

    /// <summary>
    /// The position comes from the caller and rotation is always identity, not the layout's
    /// rotation.
    /// </summary>
    static public PhysicObject SpawnPhysicObject(PhysicObject layout, Vector3 pos, Team team = null, Skin skin = null,
        bool destroyLayout = true)
    {
        PhysicObject layoutPom = layout;
        if (layoutPom == null) return null;

        if (team == null) team = layout.team;

        if (skin == null)
        {
            SkinPack skPackPom = SkinController.Instance.GetStandartTeamSkinPack(team);
            if (skPackPom != null) skin = skPackPom.GetSkin(layout.Type);
        }

        Quaternion layoutRot = Quaternion.identity;

        GameObject newObjectGO = GameObject.Instantiate(layoutPom.gameObject, pos, layoutRot);
        newObjectGO.name = layoutPom.Type + "_" + team.TeamClass + "_" + newObjectGO.GetHashCode();

        PhysicObject newObjectPom = newObjectGO.GetComponent<PhysicObject>();
        newObjectPom.IsLayout = false;
        newObjectPom.team = TeamController.UpdateTeam(team.TeamClass, newObjectPom.team);
        newObjectPom.UpdateSkin(skin);

        PhysicBody bodyPom = newObjectGO.GetComponent<PhysicBody>();
        bodyPom.Mass = layout.Body.Mass;
        bodyPom.UpdateSizeRelativeToMass();

        newObjectPom.EnableAfterSpawnObjects();

        if (destroyLayout)
        {
            if (layout.gameObject.scene.IsValid())
                Destroy(layout.gameObject);
        }

        OnSpawnNewPhysicObject?.Invoke(newObjectPom);

        return newObjectPom;
    }

    /// <summary>
    /// The team is always the layout's own, so layout.team must not be null.
    /// </summary>
    static public PhysicObject SpawnPhysicObject(PhysicObject layout, Skin skin = null, bool destroyLayout = true)
    {
        PhysicObject layoutPom = layout;
        if (layoutPom == null) return null;

        if (skin == null)
        {
            SkinPack skPackPom = SkinController.Instance.GetStandartTeamSkinPack(layout.team);
            if (skPackPom != null) skin = skPackPom.GetSkin(layout.Type);
        }

        Vector3 layoutPos = layout.gameObject.transform.position;
        Quaternion layoutRot = layout.gameObject.transform.rotation;

        GameObject newObjectGO = GameObject.Instantiate(layoutPom.gameObject, layoutPos, layoutRot);
        newObjectGO.name = layoutPom.Type + "_" + layoutPom.team.TeamClass + "_" + newObjectGO.GetHashCode();

        PhysicObject newObjectPom = newObjectGO.GetComponent<PhysicObject>();
        newObjectPom.IsLayout = false;
        newObjectPom.team = TeamController.UpdateTeam(layout.team.TeamClass, newObjectPom.team);
        newObjectPom.UpdateSkin(skin);

        PhysicBody bodyPom = newObjectGO.GetComponent<PhysicBody>();
        bodyPom.Mass = layout.Body.Mass;
        bodyPom.UpdateSizeRelativeToMass();

        newObjectPom.EnableAfterSpawnObjects();

        if (destroyLayout)
        {
            if (layout.gameObject.scene.IsValid())
                Destroy(layout.gameObject);
        }

        OnSpawnNewPhysicObject?.Invoke(newObjectPom);

        return newObjectPom;
    }

    public override void UpdateMe()
    {
        base.UpdateMe();
    }
}
