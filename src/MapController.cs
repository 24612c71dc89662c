/*
 * Holds the active Map and a list of named size presets, and rebuilds the map on request.
 * CreateNewMap destroys any previous map, builds a new one from data, adds its background and
 * nebulas, then pushes the new map's space and force limits into the physics controller. A static
 * Instance is set in the constructor and in Awake, and cleared in OnDestroy. Both distance getters
 * return 0 while no map exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class MapController : ControllerBase
{
	public static MapController Instance;
	[SerializeField] private List<MapSizeData> _mapSizeData;

	[SerializeField] private Map _currentMap;
    public MapBackground mapBackgroundPrefab;


    public static float backgroundSizeFactor = 0.1f;

    public MapController()
	{
		Instance = this;
	}

    /// <summary>
    /// Linear search by name that returns the first match, or null when none matches, so a later
    /// duplicate name is never returned.
    /// </summary>
    public MapSizeData GetMapSize(string name)
    {
        foreach (MapSizeData size in _mapSizeData)
        {
            if (size.GetName()== name)
            {
                return size;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Uses the same first-match rule as GetMapSize, but returns the list index, or -1 when the
    /// name is absent.
    /// </summary>
    public int GetMapSizeId(string name)
	{
        for (var i = 0; i < _mapSizeData.Count;i++)
        {
            if (_mapSizeData[i].GetName() == name)
            {
                return i;
            }
        }
        return -1;
    }

	public Map GetCurrentMap()
	{
		return _currentMap;
	}

	/// <summary>
	/// The farthest distance at which objects pull others: the map size times its force factor.
	/// </summary>
	public float GetForceMaxDistance()
	{
		if(_currentMap == null)
			return 0f;
		// For example, a map of size 100 with a factor of 0.5 gives 50.
		return _currentMap.Size * _currentMap.Data.GetForceMaxDistanceFactor();
	}

	/// <summary>
	/// The farthest objects may go from the space centre before they pass its limit.
	/// </summary>
    public float GetSpaceMaxDistance()
	{
		if(_currentMap == null)
			return 0f;
		// Half the size acts as a radius from the centre, so size 100 gives 50.
		return _currentMap.Size / 2f;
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

	// Use this for initialization
	void Start()
	{

	}
    public Map CreateNewMap(MapData mapData)
    {
        if(_currentMap != null)
        {
            Destroy(_currentMap.gameObject);
        }

        _currentMap=Map.Create(mapData);
        _currentMap.UpdateBackground(mapBackgroundPrefab);
        // Nebulas are parented to the map so that destroying the map's GameObject also destroys
        // them.
        var nebulas =Nebula3DCreator.Instance.GenerateNebulas();
        if(nebulas != null)
        {
            foreach(var nebula in nebulas)
            {
                nebula.transform.SetParent(_currentMap.transform);
            }
        }

        // These must run after _currentMap is reassigned, because both getters read it.
        PhysicsController.Instance.spaceDistanceMax=GetSpaceMaxDistance();
        PhysicsController.Instance.forceDistanceMax=GetForceMaxDistance();
        return _currentMap;
    }

    public void DestroyCurrentMap()
    {
        if(_currentMap == null)
        {
            return;
        }
        _currentMap.DestroyMap();
    }
}
