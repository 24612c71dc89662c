/*
 * Instantiates game objects from prefabs or from existing layouts, sets their type, team, skin,
 * mass and size, and announces them through static events. The static methods work through the
 * single Instance, which is set in the constructor and in Awake and cleared in OnDestroy. The
 * methods that look up prefabs by type return null while there is no Instance. CreateObjectLayout
 * results are flagged IsLayout. SpawnPhysicObject turns a layout into a live object and can
 * destroy the layout afterwards. Network_SpawnPhysicObject also attaches a NetIdentifier carrying
 * the given id.
 */
using UnityEngine;
using Network;

// Создает заранее подготовленные объекты на основе "подмасок"(skin) и контекста
public class Spawner : OverridableMonoBehaviour
{
    [SerializeField] private PhysicObject starPrefab;
    [SerializeField] private PhysicObject starGiantPrefab;
    [SerializeField] private PhysicObject blackHolePrefab;
    [SerializeField] private PhysicObject objectLayoutPrefab;

    public static Spawner Instance { get; protected set; }

    /// <summary>
    /// Instance is set as early as construction, before Awake runs; Awake then sets it again.
    /// </summary>
    public Spawner()
    {
        Spawner.Instance = this;
    }

    /// <summary>
    /// Maps a type to one of the three serialized prefabs. Any other type gives null.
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
    /// OnSpawnNewPhysicObject fires for live objects from every SpawnPhysicObject overload, and
    /// OnSpawnNewPhysicObjectLayout fires for every CreateObjectLayout result.
    /// OnNetwork_SpawnPhysicObject fires only from Network_SpawnPhysicObject, which raises neither
    /// of the other two.
    /// </summary>
    static public event System.Action<PhysicObject> OnSpawnNewPhysicObject;
    static public event System.Action<PhysicObject> OnSpawnNewPhysicObjectLayout;
    static public event System.Action<PhysicObject> OnNetwork_SpawnPhysicObject;

    protected override void Awake()
    {
        base.Awake();

        Spawner.Instance = this;
    }

    /// <summary>
    /// After this, the static methods that check Instance return null until another spawner wakes.
    /// </summary>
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
    /// Differs from the local type-based overload in several ways. The skin comes only from the
    /// team's standard skin pack, and the force level is always updated. The NetIdentifier with
    /// objectNetId is attached before the launch call and the network event, so their handlers can
    /// already read the id.
    /// </summary>
    static public PhysicObject Network_SpawnPhysicObject(PlayObjectType type, Team team, Vector3 pos, float mass,
        uint objectNetId, bool asLaunch = true)
    {
        if (Instance == null) return null;

        SkinPack skinPack = SkinController.Instance.GetStandartTeamSkinPack(team);
        Skin skin = skinPack != null ? skinPack.GetSkin(type) : null;

        PhysicObject pref = Instance.GetPrefabByObjectType(type);

        GameObject newObjectGO = GameObject.Instantiate(pref.gameObject, pos, Quaternion.identity);
        PhysicObject newObject = newObjectGO.GetComponent<PhysicObject>();
        newObject.Type = type;
        // UpdateTeam receives the requested team class and the prefab's existing team, and its
        // result replaces the object's team.
        newObject.team = TeamController.UpdateTeam(team.TeamClass, newObject.team);
        newObject.UpdateSkin(skin);

        PhysicBody body = newObjectGO.GetComponent<PhysicBody>();
        body.Mass = mass;
        ForceLevelController.Instance.UpdateBodyForceLevel(newObject);
        // The size is recalculated last, after the mass and the force level have been set.
        body.UpdateSizeRelativeToMass();

        NetIdentifier netId = newObject.gameObject.AddComponent<NetIdentifier>();
        netId.SetId(objectNetId);

        if (asLaunch)
            ObjectLauncher.ForceCall_OnLaunchNewObject(newObject);

        OnNetwork_SpawnPhysicObject?.Invoke(newObject);

        return newObject;
    }

    /// <summary>
    /// This is the base of type-based spawning. The caller supplies the skin, which may be null.
    /// Passing updateForceLevel false skips only the force level step; the size is still
    /// recalculated from the mass.
    /// </summary>
    static public PhysicObject SpawnPhysicObject(PlayObjectType type, Team team, Skin skin, Vector3 pos, float mass,
        bool updateForceLevel = true)
    {
        if (Instance == null) return null;

        PhysicObject pref = Instance.GetPrefabByObjectType(type);

        GameObject newObjectGO = GameObject.Instantiate(pref.gameObject, pos, Quaternion.identity);

        PhysicObject newObject = newObjectGO.GetComponent<PhysicObject>();
        newObject.Type = type;
        newObject.team = TeamController.UpdateTeam(team.TeamClass, newObject.team);
        newObject.UpdateSkin(skin);

        PhysicBody body = newObjectGO.GetComponent<PhysicBody>();
        body.Mass = mass;

        if (updateForceLevel) ForceLevelController.Instance.UpdateBodyForceLevel(newObject);
        body.UpdateSizeRelativeToMass();

        OnSpawnNewPhysicObject?.Invoke(newObject);

        return newObject;
    }

    /// <summary>
    /// Looks up the team's standard skin, using null if the team has no pack, and delegates to the
    /// overload above. With asLaunch, the object is also passed to ObjectLauncher, which the skin
    /// overload never does. When there is no Instance, the early return skips that call.
    /// </summary>
    static public PhysicObject SpawnPhysicObject(PlayObjectType type, Team team, Vector3 pos, float mass,
        bool asLaunch = true, bool updateForceLevel = true)
    {
        if (Instance == null) return null;

        SkinPack skinPack = SkinController.Instance.GetStandartTeamSkinPack(team);
        Skin skin = skinPack != null ? skinPack.GetSkin(type) : null;

        PhysicObject newObject = SpawnPhysicObject(type, team, skin, pos, mass, updateForceLevel);

        if (asLaunch)
            ObjectLauncher.ForceCall_OnLaunchNewObject(newObject);

        return newObject;
    }

    /// <summary>
    /// Places the layout at pos and copies the prefab body's size factor before the mass is
    /// applied. The overload without pos does neither. No CreateObjectLayout overload sets a team
    /// or skin.
    /// </summary>
    static public PhysicObject CreateObjectLayout(PlayObjectType type, Vector3 pos, float mass,
        bool updateForceLevel = true)
    {
        if (Instance == null) return null;

        PhysicObject pref = Instance.GetPrefabByObjectType(type);

        GameObject newObjectLayoutGO = GameObject.Instantiate(pref.gameObject);
        newObjectLayoutGO.transform.position = pos;
        newObjectLayoutGO.transform.rotation = Quaternion.identity;

        PhysicObject newObjectLayout = newObjectLayoutGO.GetComponent<PhysicObject>();
        newObjectLayout.Type = type;
        newObjectLayout.IsLayout = true;

        PhysicBody body = newObjectLayoutGO.GetComponent<PhysicBody>();
        body.UpdateSizeFactor(pref.Body.GetSizeFactor());
        body.Mass = mass;

        if (updateForceLevel) ForceLevelController.Instance.UpdateBodyForceLevel(newObjectLayout);
        body.UpdateSizeRelativeToMass();

        OnSpawnNewPhysicObjectLayout?.Invoke(newObjectLayout);

        return newObjectLayout;
    }

    /// <summary>
    /// Instantiate without a position leaves the clone at the prefab's own position. The layout is
    /// named after its type.
    /// </summary>
    static public PhysicObject CreateObjectLayout(PlayObjectType type, float mass, bool updateForceLevel = true)
    {
        if (Instance == null) return null;

        PhysicObject pref = Instance.GetPrefabByObjectType(type);

        GameObject newObjectLayoutGO = GameObject.Instantiate(pref.gameObject);
        newObjectLayoutGO.name = "_objectLayout_" + type;
        newObjectLayoutGO.transform.rotation = Quaternion.identity;

        PhysicObject newObjectLayout = newObjectLayoutGO.GetComponent<PhysicObject>();
        newObjectLayout.Type = type;
        newObjectLayout.IsLayout = true;

        PhysicBody body = newObjectLayoutGO.GetComponent<PhysicBody>();
        body.Mass = mass;
        if (updateForceLevel) ForceLevelController.Instance.UpdateBodyForceLevel(newObjectLayout);
        body.UpdateSizeRelativeToMass();

        OnSpawnNewPhysicObjectLayout?.Invoke(newObjectLayout);

        return newObjectLayout;
    }

    /// <summary>
    /// Takes any prefab instead of a type and keeps the Type that was cloned with it. A null prefab
    /// gives null. The size factor is not copied.
    /// </summary>
    static public PhysicObject CreateObjectLayout(PhysicObject pref, Vector3 pos, float mass,
        bool updateForceLevel = true)
    {
        if (Instance == null || pref == null) return null;

        GameObject newObjectLayoutGO = GameObject.Instantiate(pref.gameObject);
        newObjectLayoutGO.transform.position = pos;
        newObjectLayoutGO.name = "_objectLayout_" + pref.Type;
        newObjectLayoutGO.transform.rotation = Quaternion.identity;

        PhysicObject newObjectLayout = newObjectLayoutGO.GetComponent<PhysicObject>();
        newObjectLayout.IsLayout = true;

        PhysicBody body = newObjectLayoutGO.GetComponent<PhysicBody>();
        body.Mass = mass;
        if (updateForceLevel) ForceLevelController.Instance.UpdateBodyForceLevel(newObjectLayout);
        body.UpdateSizeRelativeToMass();

        OnSpawnNewPhysicObjectLayout?.Invoke(newObjectLayout);

        return newObjectLayout;
    }

    /// <summary>
    /// Same as the overload above, except that the clone stays at the prefab's own position.
    /// </summary>
    static public PhysicObject CreateObjectLayout(PhysicObject pref, float mass, bool updateForceLevel = true)
    {
        if (Instance == null || pref == null) return null;

        GameObject newObjectLayoutGO = GameObject.Instantiate(pref.gameObject);

        newObjectLayoutGO.name = "_objectLayout_" + pref.Type;
        newObjectLayoutGO.transform.rotation = Quaternion.identity;

        PhysicObject newObjectLayout = newObjectLayoutGO.GetComponent<PhysicObject>();
        newObjectLayout.IsLayout = true;

        PhysicBody body = newObjectLayoutGO.GetComponent<PhysicBody>();
        body.Mass = mass;
        if (updateForceLevel) ForceLevelController.Instance.UpdateBodyForceLevel(newObjectLayout);
        body.UpdateSizeRelativeToMass();

        OnSpawnNewPhysicObjectLayout?.Invoke(newObjectLayout);

        return newObjectLayout;
    }

    /// <summary>
    /// Clones the layout itself, so every component and setting on it carries over; only IsLayout,
    /// team, skin and mass are set afterwards. A null team falls back to the layout's team, and one
    /// of the two must be set because its TeamClass is read. A null skin falls back to that team's
    /// standard skin pack and stays null when the team has no pack. Unlike the type-based paths,
    /// this one never updates the force level.
    /// </summary>
    static public PhysicObject SpawnPhysicObject(PhysicObject layout, Team team = null, Skin skin = null,
        bool destroyLayout = true)
    {
        if (layout == null) return null;

        Vector3 layoutPos = layout.gameObject.transform.position;
        Quaternion layoutRot = layout.gameObject.transform.rotation;

        if (team == null) team = layout.team;

        if (skin == null)
        {
            SkinPack skinPack = SkinController.Instance.GetStandartTeamSkinPack(team);
            if (skinPack != null) skin = skinPack.GetSkin(layout.Type);
        }

        GameObject newObjectGO = GameObject.Instantiate(layout.gameObject, layoutPos, layoutRot);
        // The name joins the type, the team class and the new GameObject's hash code, for example
        // Star_Red_12345.
        newObjectGO.name = layout.Type + "_" + team.TeamClass + "_" + newObjectGO.GetHashCode();

        PhysicObject newObject = newObjectGO.GetComponent<PhysicObject>();
        newObject.IsLayout = false;
        newObject.team = TeamController.UpdateTeam(team.TeamClass, newObject.team);
        newObject.UpdateSkin(skin);

        PhysicBody body = newObjectGO.GetComponent<PhysicBody>();
        // The mass is copied explicitly from the layout's body, and the size is recalculated from
        // it.
        body.Mass = layout.Body.Mass;
        body.UpdateSizeRelativeToMass();

        // Only this overload and the pos overload call EnableAfterSpawnObjects; CreateObjectLayout
        // results never get it.
        newObject.EnableAfterSpawnObjects();

        if (destroyLayout)
        {
            // A prefab asset belongs to no scene, so its scene is invalid. Passing a prefab as the
            // layout therefore never destroys the asset.
            if (layout.gameObject.scene.IsValid())
                Destroy(layout.gameObject);
        }

        OnSpawnNewPhysicObject?.Invoke(newObject);

        return newObject;
    }

    /// <summary>
    /// Same as the overload above, except that the object appears at pos with identity rotation
    /// instead of the layout's own transform.
    /// </summary>
    static public PhysicObject SpawnPhysicObject(PhysicObject layout, Vector3 pos, Team team = null, Skin skin = null,
        bool destroyLayout = true)
    {
        if (layout == null) return null;

        if (team == null) team = layout.team;

        if (skin == null)
        {
            SkinPack skinPack = SkinController.Instance.GetStandartTeamSkinPack(team);
            if (skinPack != null) skin = skinPack.GetSkin(layout.Type);
        }

        GameObject newObjectGO = GameObject.Instantiate(layout.gameObject, pos, Quaternion.identity);
        newObjectGO.name = layout.Type + "_" + team.TeamClass + "_" + newObjectGO.GetHashCode();

        PhysicObject newObject = newObjectGO.GetComponent<PhysicObject>();
        newObject.IsLayout = false;
        newObject.team = TeamController.UpdateTeam(team.TeamClass, newObject.team);
        newObject.UpdateSkin(skin);

        PhysicBody body = newObjectGO.GetComponent<PhysicBody>();
        body.Mass = layout.Body.Mass;
        body.UpdateSizeRelativeToMass();

        newObject.EnableAfterSpawnObjects();

        if (destroyLayout)
        {
            if (layout.gameObject.scene.IsValid())
                Destroy(layout.gameObject);
        }

        OnSpawnNewPhysicObject?.Invoke(newObject);

        return newObject;
    }

    static public PhysicObject SpawnPhysicObject(PhysicObject layout, Skin skin = null, bool destroyLayout = true)
    {
        // The null team makes the called overload fall back to the layout's own team.
        return SpawnPhysicObject(layout, (Team)null, skin, destroyLayout);
    }

    public override void UpdateMe()
    {
        base.UpdateMe();
    }
}
