/*
 * A MonoBehaviour for the round play area: it holds the MapData, creates the spawn points, and
 * records physics objects as they are created or removed. Create builds the GameObject at the
 * data's centre and sets Data before making spawn points, because the spawn code reads the player
 * count and standard positions from Data. Each Map subscribes in Awake to PlayObject's static
 * created and removed events, keeping _objects keyed by each object's hash code, and DestroyMap
 * destroys the tracked objects and the spawn points.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Map : OverridableMonoBehaviour
{
    public MapBackground background;

    [SerializeField]
    List<SpawnPoint> _spawnPoints = new List<SpawnPoint>();

    /// <summary>
    /// Keyed by GetHashCode of the PlayObject, so removal finds an entry only through the same hash
    /// the object had when added.
    /// </summary>
    private Dictionary<int, PhysicObject> _objects = new Dictionary<int, PhysicObject>();

    public static Map Create(MapData data)
    {
        if(data == null)
        {
            return null;
        }

        GameObject newGameObj = new GameObject();
        newGameObj.name = "_map";
        // The Vector2 centre becomes a position with z of 0.
        newGameObj.transform.position = data.GetCentr();
        Map map = newGameObj.AddComponent<Map>();
        map.Data = data;
        map.CreateNewSpawnPoints(data);

        return map;
    }

    public MapData Data
    {
        get;
        protected set;
    }

    /// <summary>
    /// Centre of the play area; Create places the GameObject at the data centre, and UpdatePosition
    /// moves it.
    /// </summary>
    public Vector3 Centr
    {
        get
        {
            return transform.position;
        }
    }

    public float Size
    {
        get
        {
            return Data.GetSize();
        }
    }

    public float Radius
    {
        get
        {
            return Size / 2;
        }
    }

    /// <summary>
    /// Inside is a circle of radius Size / 2 around Centr; with Size 100 a point 50 away is still
    /// inside and one 50.1 away is out.
    /// </summary>
    public bool OutOfMap(Vector3 position)
    {
        float distanceFromCentr = (Centr - position).magnitude;

        return distanceFromCentr > Radius;
    }

    public Dictionary<int, PhysicObject> GetObjects()
    {
        return _objects;
    }

    public List<SpawnPoint> GetSpawnPoints()
    {
        return _spawnPoints;
    }

    /// <summary>
    /// Returns the first point with that number, or null when none has it.
    /// </summary>
    public SpawnPoint GetSpawnPoint(int number)
    {
        foreach(SpawnPoint sp in _spawnPoints)
        {
            if(sp.GetNumber() == number)
            {
                return sp;
            }
        }

        return null;
    }

    public SpawnPoint GetSpawnPoint(Player player)
    {
        foreach (SpawnPoint sp in _spawnPoints)
        {
            if (sp.GetPlayer() == player)
            {
                return sp;
            }
        }

        return null;
    }

    /// <summary>
    /// Collects the points that are not busy and picks one uniformly; Random.Range with integers
    /// excludes the upper bound, so the index runs from 0 to Count - 1.
    /// </summary>
    public SpawnPoint GetRandomEmptySpawnPoint()
    {
        List<SpawnPoint> emptyPoints = new List<SpawnPoint>();
        foreach(SpawnPoint sp in _spawnPoints)
        {
            if(!sp.IsBusy)
            {
                emptyPoints.Add(sp);
            }
        }

        if (emptyPoints.Count == 0)
        {
            return null;
        }

        int randomIndex = Random.Range(0, emptyPoints.Count);
        return emptyPoints[randomIndex];
    }

    public bool AddPlayerToRandomEmptySpawnPoint(Player player)
    {
        SpawnPoint sp = GetRandomEmptySpawnPoint();
        if(sp == null)
        {
            return false;
        }

        sp.SetPlayer(player);

        return true;
    }

    /// <summary>
    /// Fails when no point has that number or the point is already taken.
    /// </summary>
    public bool AddPlayerToEmptySpawnPoint(Player player, int number)
    {
        SpawnPoint sp = GetSpawnPoint(number);
        if(sp != null && !sp.IsBusy)
        {
            sp.SetPlayer(player);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Samples a square of side Size around Centr, so corner points can lie where OutOfMap returns
    /// true.
    /// </summary>
    public Vector2 GetRandomWorldPosVec2()
    {
        float x = UnityEngine.Random.Range(-Size / 2 + Centr.x, Size / 2 + Centr.x);
        float y = UnityEngine.Random.Range(-Size / 2 + Centr.y, Size / 2 + Centr.y);

        return new Vector2(x, y);
    }

    /// <summary>
    /// Same square, but around the origin instead of Centr.
    /// </summary>
    public Vector2 GetRandomLocalPosVec2()
    {
        float x = UnityEngine.Random.Range(-Size / 2, Size / 2);
        float y = UnityEngine.Random.Range(-Size / 2, Size / 2);

        return new Vector2(x, y);
    }

    public Vector3 GetRandomPosVec3()
    {
        float x = UnityEngine.Random.Range(-Size / 2 + Centr.x, Size / 2 + Centr.x);
        float y = UnityEngine.Random.Range(-Size / 2 + Centr.y, Size / 2 + Centr.y);
        float z = UnityEngine.Random.Range(-Size / 2 + Centr.z, Size / 2 + Centr.z);

        return new Vector3(x, y, z);
    }

    void UpdateBackgroundSize()
    {
        if(background == null)
        {
            return;
        }

        // The background is scaled to the map size times MapController.backgroundSizeFactor.
        background.UpdateSize(Size * MapController.backgroundSizeFactor);
    }

    public void UpdatePosition(Vector3 newPos)
    {
        transform.position = newPos;
    }

    /// <summary>
    /// Replaces any existing background with a new copy of the prefab, parented to the map at local
    /// z 1, then resized to fit.
    /// </summary>
    public void UpdateBackground(MapBackground prefab)
    {
        if(prefab == null)
        {
            return;
        }

        if(background != null)
        {
            Destroy(background.gameObject);
        }

        GameObject cloneBGObj = GameObject.Instantiate(prefab.gameObject);
        cloneBGObj.transform.SetParent(transform);
        cloneBGObj.transform.localPosition = new Vector3(0, 0, 1);
        cloneBGObj.transform.localRotation = Quaternion.identity;

        background = cloneBGObj.GetComponent<MapBackground>();
        UpdateBackgroundSize();
    }

    /// <summary>
    /// Old spawn points are destroyed first. Configured points are placed either at the standard
    /// ring position for their number or at their own offset from Centr. CreateStandartSpawnPoints
    /// then adds standard points for any player number from 1 to the player count that is still
    /// missing.
    /// </summary>
    protected void CreateNewSpawnPoints(MapData data)
    {
        DestroySpawnPoints();

        if(data.GetSpawnPoints() == null)
        {
            CreateStandartSpawnPoints();
            return;
        }

        foreach (SpawnPoint sp in data.GetSpawnPoints())
        {
            Vector3 pos = sp.StandartPosition ? Data.GetStandartSpawnPointPosition(sp.GetNumber()) : sp.GetPosition() + Centr;
            SpawnPoint newPoint = SpawnPoint.Create(sp.GetNumber(), pos, sp.GetStartObjectLayout());
            if(newPoint == null)
            {
                Debug.Log("newPoint IS NULL!!!!!!!");
            }
            _spawnPoints.Add(newPoint);
        }

        CreateStandartSpawnPoints();
    }

    /// <summary>
    /// Player numbers run from 1 to GetPlayersCount; with 3 players it makes points 1, 2 and 3.
    /// </summary>
    protected void CreateStandartSpawnPoints()
    {
        if(Data == null)
        {
            return;
        }

        for (int i = 0; i < Data.GetPlayersCount(); ++i)
        {
            int num = i + 1;
            CreateStandartSpawnPoint(num);
        }
    }

    protected void CreateStandartSpawnPoint(int num)
    {
        // A number that already has a point is skipped, so configured points are never duplicated.
        if(GetSpawnPoint(num) != null)
        {
            return;
        }

        _spawnPoints.Add(SpawnPoint.Create(num, Data.GetStandartSpawnPointPosition(num), null));
    }

    /// <summary>
    /// Destroys the spawn-point GameObjects and starts a fresh list, so the old list object is no
    /// longer referenced here.
    /// </summary>
    protected void DestroySpawnPoints()
    {
        if(_spawnPoints != null)
        {
            foreach (SpawnPoint spawnPoint in _spawnPoints)
            {
                if (spawnPoint.gameObject != null)
                {
                    Destroy(spawnPoint.gameObject);
                }
            }
        }

        _spawnPoints = new List<SpawnPoint>();
    }

    /// <summary>
    /// Layout objects are skipped, as are objects whose runtime type is not derived from
    /// PhysicObject; IsSubclassOf is false for PhysicObject itself, so only subclasses are tracked.
    /// A hash already present is ignored.
    /// </summary>
    public void TryAddObject(PlayObject obj)
    {
        if (obj.IsLayout || !obj.GetType().IsSubclassOf(typeof(PhysicObject)))
        {
            return;
        }

        if (!_objects.ContainsKey(obj.GetHashCode()))
        {
            _objects.Add(obj.GetHashCode(), (PhysicObject)obj);
        }
    }

    /// <summary>
    /// Removing a tracked object also destroys its GameObject; untracked objects are left alone.
    /// </summary>
    public void TryRemoveObject(PlayObject obj)
    {
        int key = obj.GetHashCode();
        if (_objects.ContainsKey(key))
        {
            PhysicObject find = _objects[key];
            if (find != null)
            {
                Destroy(find.gameObject);
            }

            _objects.Remove(key);
        }
    }

    /// <summary>
    /// With destroy false the objects stay in the scene and only stop being tracked.
    /// </summary>
    public void RemoveAllObjects(bool destroy = true)
    {
        if (destroy)
        {
            foreach (KeyValuePair<int, PhysicObject> obj in _objects)
            {
                if (obj.Value != null)
                {
                    Destroy(obj.Value.gameObject);
                }
            }
        }

        _objects.Clear();
        _objects = new Dictionary<int, PhysicObject>();
    }

    public void DestroyMap()
    {
        RemoveAllObjects();
        DestroySpawnPoints();
    }

    protected override void Awake()
    {
        base.Awake();

        // Every live Map subscribes, so each one records every new play object; OnDestroy removes
        // the handlers.
        PlayObject.OnNewPlayObjectCreated += TryAddObject;
        PlayObject.OnPlayObjectRemoved += TryRemoveObject;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        PlayObject.OnNewPlayObjectCreated -= TryAddObject;
        PlayObject.OnPlayObjectRemoved -= TryRemoveObject;
    }
}
