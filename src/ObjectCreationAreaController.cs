using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The creation areas around the star giants: where objects may be launched from. A point that
/// cannot be found is IncorrectPoint. The local player's areas are shown as ring objects.
/// </summary>
public class ObjectCreationAreaController : ControllerBase
{
    [SerializeField] private GameObject _areaPrefab;
    [SerializeField] private int _launchPointTryCount = 10;

    private readonly Dictionary<int, GameObject> _areas = new Dictionary<int, GameObject>();

    public static ObjectCreationAreaController Instance { get; protected set; }

    public static Vector2 IncorrectPoint
    {
        get { return new Vector2(float.MinValue, float.MinValue); }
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

    protected override void ConnectToEvents()
    {
        base.ConnectToEvents();
        PlayObject.OnNewPlayObjectCreated += TryCreateArea;
    }

    protected override void DisconnectFromEvents()
    {
        base.DisconnectFromEvents();
        PlayObject.OnNewPlayObjectCreated -= TryCreateArea;
    }

    public float GetAreaMaxRadius(ObjectCreator creator, PlayObjectType type)
    {
        return creator.GetMaxRadius(type);
    }

    /// <summary>
    /// A random point of the ring where an object of size scale fits whole and touches no other
    /// body; IncorrectPoint when none is found.
    /// </summary>
    public Vector3 GetRandomLaunchPointInArea(ObjectCreator creator, PlayObjectType type, float scale)
    {
        float min = creator.GetMinRadius(type) + scale / 2f;
        float max = creator.GetMaxRadius(type) - scale / 2f;
        if (max < min)
            return IncorrectPoint;
        for (int i = 0; i < _launchPointTryCount; i++)
        {
            Vector3 point = RandomPointAround(creator.transform.position, Random.Range(min, max));
            if (IsFree(point, scale))
                return point;
        }
        return IncorrectPoint;
    }

    /// <summary>
    /// A random point on the ring's outer circle touching no body, in up to tryCount tries.
    /// </summary>
    public Vector3 GetRandomPointOnMaxCircleInArea(ObjectCreator creator, PlayObjectType type, int tryCount)
    {
        for (int i = 0; i < tryCount; i++)
        {
            Vector3 point = RandomPointAround(creator.transform.position, creator.GetMaxRadius(type));
            if (IsFree(point, 0f))
                return point;
        }
        return IncorrectPoint;
    }

    /// <summary>
    /// Whether the screen point (a touch) lies in the ring of one of the team's creators for that
    /// type.
    /// </summary>
    public bool IsCreationPoint(Vector3 point, TeamClass teamClass, PlayObjectType type)
    {
        point = MathExt.ScreenToWorldPos(MainCam, point);
        foreach (ObjectCreator creator in FindObjectsOfType<ObjectCreator>())
        {
            if (creator.Obj.IsLayout || creator.Obj.team.TeamClass != teamClass)
                continue;
            float distance = ((Vector2)(point - creator.transform.position)).magnitude;
            if (distance >= creator.GetMinRadius(type) && distance <= creator.GetMaxRadius(type))
                return true;
        }
        return false;
    }

    public void DestroyAllAreas()
    {
        foreach (GameObject area in _areas.Values)
        {
            if (area != null)
                Destroy(area);
        }
        _areas.Clear();
    }

    private void TryCreateArea(PlayObject obj)
    {
        ObjectCreator creator = obj.GetComponent<ObjectCreator>();
        Player local = PlayerController.Instance != null ? PlayerController.Instance.GetLocalPlayer() : null;
        if (creator == null || _areaPrefab == null || local == null || obj.team.TeamClass != local.GetTeam().TeamClass)
            return;
        GameObject area = Instantiate(_areaPrefab);
        area.name = "_creationArea";
        area.transform.SetParent(obj.transform, false);
        _areas[obj.GetHashCode()] = area;
    }

    private static Vector3 RandomPointAround(Vector3 centr, float radius)
    {
        float angle = Random.Range(0f, 2f * Mathf.PI);
        return centr + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * radius;
    }

    private static bool IsFree(Vector3 point, float scale)
    {
        if (PhysicsController.Instance == null)
            return true;
        foreach (PhysicBody body in PhysicsController.Instance.GetPhysicBodies())
        {
            if (((Vector2)(body.transform.position - point)).magnitude < (body.GetSize() + scale) / 2f)
                return false;
        }
        return true;
    }
}
