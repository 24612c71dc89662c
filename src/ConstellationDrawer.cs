/*
 * Links the objects of one play-object type (StarGiant unless set in the inspector) into chains
 * for each player and draws each link as a line. Each ConstellationUnitData pairs a connector with
 * an object to connect. Units live in _data and their LineRenderers in _renderers, both keyed by
 * the unit's hash code. Game start, or the creation, destruction or removal of an object of that
 * type, calls the parameterless UpdateConstellationData. That call clears the renderers, rebuilds
 * _data, redraws every unit and raises OnUpdateConstellations. EnableAutoUpdateData can switch the
 * rebuild off, and the overload that takes a dictionary applies prepared data instead.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

public class ConstellationDrawer : DrawerBase {
    [SerializeField]
    private PlayObjectType _objectType = PlayObjectType.StarGiant; // static creator in this type

    /// <summary>
    /// Units are keyed by their own GetHashCode, and _renderers uses the same key, so GetRenderer
    /// and Draw find the line that belongs to a unit.
    /// </summary>
    Dictionary<int, ConstellationUnitData> _data = new Dictionary<int, ConstellationUnitData>
    {
    };
    Dictionary<int, LineRenderer>_renderers = new Dictionary<int, LineRenderer> {
    };

    /// <summary>
    /// When false, the parameterless UpdateConstellationData returns at once, so event-driven
    /// rebuilds stop; the overload that takes external data still applies.
    /// </summary>
    bool _autoUpdateData = true;
    /// <summary>
    /// Returns the live dictionary; a rebuild assigns a new one, so a reference a caller keeps goes
    /// stale after the next rebuild.
    /// </summary>
    public Dictionary<int, ConstellationUnitData> GetUnitsData()
    {
        return _data;
    }
    public LineRenderer GetRenderer(ConstellationUnitData data)
    {
        int id = data.GetHashCode();
        return _renderers.ContainsKey(id)?_renderers[id] : null;
    }

    public PlayObjectType GetObjectType()
    {
        return _objectType;
    }

    public static event Action OnUpdateConstellations;


   
    public static ConstellationDrawer Instance
    {
        get;
        protected set;
    }

    public bool IsAutoUpdateData
    {
        get
        {
            return _autoUpdateData;
        }
    }

    /// <summary>
    /// True when some unit already links obj to own; the rebuild uses this to keep a target from
    /// linking straight back to the object that links to it.
    /// </summary>
    public bool IsOwnConnector(PhysicObject obj, PhysicObject own)
    {
        if (obj == null || own == null)
            return false;

        var data = GetUnitsData();
        foreach (var item in data)
        {
            if (item.Value.IsConnector(obj) && item.Value.IsObjectToConnect(own))
                return true;
        }
        return false;
    }

    public bool IsAlreadyConnector(PhysicObject obj)
    {        
        if (obj == null)
            return false;

        var data = GetUnitsData();
        foreach (var item in data)
        {
            if (item.Value.IsConnector(obj))
                return true;
        }
        return false;
    }

    public bool IsAlreadyObjectToConnect(PhysicObject obj)
    {
        if (obj == null)
            return false;

        var data = GetUnitsData();
        foreach (var item in data)
        {
            if (item.Value.IsObjectToConnect(obj))
                return true;
        }
        return false;
    }



    /// <summary>
    /// Returns the first target, in dictionary enumeration order, that belongs to teamClass and is
    /// not yet the connector of any unit, or null if there is none. For example, with units A→B and
    /// B→C of one team, B already links onward, so C is returned.
    /// </summary>
    public PlayObject GetNoConnectedObjectToConnect(TeamClass teamClass)
    {
        var data = GetUnitsData();
        foreach (var item in data)
        {
            var d = item.Value;
            if (d.objectToConnect!=null && d.objectToConnect.team.TeamClass==teamClass)
            {
                var obj = d.objectToConnect;

                //check whether objToConnect already is a connector of the team
                bool isConnector = false;
                foreach (var item2 in data)
                {
                    if (item2.Value.connector==obj && item2.Value.connector.team.TeamClass==teamClass)
                    {
                        isConnector = true;
                        break;
                    }

                }
                if(!isConnector)
                    return obj;

            }
            
        }
        return null;
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Instance == this)
        {
            Instance = null;
        }
    }
    protected override void ConnectToEvents()
    {
        PlayObject.OnNewPlayObjectCreated += UpdateObjectCreateEvent;
        PlayObject.OnPlayObjectDestroyed += UpdateObjectDestroyEvent;
        PlayObject.OnPlayObjectRemoved += UpdateObjectDestroyEvent;
        GameControllerBase.OnGameStarted += UpdateConstellationData;
        base.ConnectToEvents();
    }

    protected override void DisconnectFromEvents()
    {
        PlayObject.OnNewPlayObjectCreated -= UpdateObjectCreateEvent;
        PlayObject.OnPlayObjectDestroyed -= UpdateObjectDestroyEvent;
        PlayObject.OnPlayObjectRemoved -= UpdateObjectDestroyEvent;
        GameControllerBase.OnGameStarted -= UpdateConstellationData;
        base.DisconnectFromEvents();
    }

    public override void DisableController()
    {
        base.DisableController();
        ClearRenderers();
        ClearData();
    }

    /// <summary>
    /// Layout objects and objects of other types are ignored, so they never trigger a rebuild.
    /// </summary>
    void UpdateObjectCreateEvent(PlayObject obj)
    {
        if (obj.IsLayout || obj.Type != GetObjectType())
            return;

        UpdateConstellationData();
    }
    void UpdateObjectDestroyEvent(PlayObject obj)
    {
        if (obj.IsLayout || obj.Type != GetObjectType())
            return;

        UpdateConstellationData();
    }


    public void EnableAutoUpdateData(bool enable)
    {
        _autoUpdateData = enable;
    }
    /// <summary>
    /// Takes the caller's dictionary itself as _data and redraws it on fresh renderers; it ignores
    /// IsAutoUpdateData and does not raise OnUpdateConstellations.
    /// </summary>
    public void UpdateConstellationData(Dictionary<int, ConstellationUnitData> externalData)
    {
        _data = externalData;
        ClearRenderers();
        RedrawAll();

        Debug.Log("Constellation data is updated!");
    }

    public void UpdateConstellationData()
    {

        if (!IsAutoUpdateData)
            return;

        Debug.Log("UpdateConstellationData");

        ClearRenderers();
        // The Is... checks read _data, so during this pass they already see the units added
        // earlier in the same pass.
        _data = new Dictionary<int, ConstellationUnitData>();


        //default calculations
       
        var players = PlayerController.Instance.GetPlayersList();


        for (int i = 0; i < players.Count; i++)
        {
            var player = players[i];
            var objList = player.GetObjectsList(GetObjectType());

            if (objList == null)//no stars
                continue;

            // Each pass starts from a pending team target (one that is linked to but links
            // nowhere) and falls back to objList[j] only when none exists; each pass adds at most
            // one unit. Traced for stars P, Q, R with the player's team, Q nearest P and R nearest
            // Q: pass one links P to Q; pass two starts from Q, skips P because P→Q exists, and
            // adds Q→R; pass three starts from R, skips Q because Q→R exists, and takes P as the
            // fallback, which closes the loop P→Q→R→P.
            for (int j = 0; j < objList.Count; j++)
            {
                //try to use NoConnectedObjectToConnect first
                PhysicObject objToStar = GetNoConnectedObjectToConnect(player.GetTeam().TeamClass) as PhysicObject;

                //if no objects, set connector to self
                PhysicObject objFrom = (objToStar != null ? objToStar : objList[j]);

                PhysicObject objToConnect = null;
                PhysicObject objToConnectAlternative = null;


                PhysicObject objTo = null;

                if (objFrom == null)
                {
                    Debug.Log("CONNECTOR NOT FOUND");
                    continue;
                }

                float minDist = float.MaxValue;

                for (int k = 0; k < objList.Count; k++)//found nearest group
                {
                    var obj = objList[k];
                    if (obj == objFrom)// is not self
                        continue;

                    float dist = (obj.transform.position - objFrom.transform.position).magnitude;
                    if (dist <= minDist)
                    {
                        // All three tests must pass. If objFrom already connects, no candidate
                        // qualifies and the pass adds nothing. obj must not already link to
                        // objFrom, and obj must not already be a target, so within a rebuild each
                        // object is targeted at most once.
                        if (!IsAlreadyConnector(objFrom)
                            && !IsOwnConnector(obj, objFrom)
                            && !IsAlreadyObjectToConnect(obj))
                        {
                            // A candidate that already connects onward is kept only as a fallback
                            // and does not lower minDist. It is therefore the last such object
                            // seen within the current minimum, not the nearest, and any plain
                            // candidate wins over it.
                            if(IsAlreadyConnector(obj))
                            {
                                objToConnectAlternative = obj;
                                continue;
                            }
                            minDist = dist;
                            objToConnect = obj;
                        }
                    }
                }


                objTo = (objToConnect != null ? objToConnect : objToConnectAlternative);

                if (objTo != null)
                {
                    var data = new ConstellationUnitData(objFrom, objTo);
                    // Dictionary.Add throws if a unit with the same hash code is already stored.
                    _data.Add(data.GetHashCode(), data);
                   

                }
            }
        }

       



   

        RedrawAll();

        if (OnUpdateConstellations != null)
        {
            OnUpdateConstellations();
        }
    }


    public void RedrawAll()
    {
        foreach (var item in _data)
        {
            Draw(item.Value);
        }
    }
    /// <summary>
    /// A new renderer gets its layer, name, the connector team's colour and its position only once;
    /// later calls just move its two end points.
    /// </summary>
    public void Draw(ConstellationUnitData unitData)
    {
        int id = unitData.GetHashCode();
        if (_renderers.ContainsKey(id))
        {
            var rend = _renderers[id];
            ReDraw(unitData, rend);
        }
        else
        {
            var rend = CreateNewRenderer();
            rend.gameObject.layer = layer;
            rend.gameObject.name = "_constellationUnitRenderer";
            rend.startColor = unitData.connector.team.GetColor();
            rend.endColor = unitData.connector.team.GetColor();
            rend.gameObject.transform.position = unitData.connector.transform.position;
            _renderers.Add(id, rend);
            ReDraw(unitData, rend);
        }
    }

    /// <summary>
    /// Writes only indices 0 and 1, the two positions a newly added LineRenderer has by default:
    /// the connector's position first, then the target's.
    /// </summary>
    public virtual void ReDraw(ConstellationUnitData unitData, LineRenderer rend)
    {
        if (rend == null || rend.gameObject == null)
            return;
        //star
        rend.gameObject.transform.position = unitData.connector.transform.position;
        rend.SetPosition(0, rend.gameObject.transform.position);
        //planet
        rend.SetPosition(1, unitData.objectToConnect.transform.position);
    }

  
    /// <summary>
    /// Destroys each renderer's object and swaps in an empty dictionary, so the next Draw for any
    /// unit creates a new renderer.
    /// </summary>
    public void ClearRenderers()
    {
        foreach (var item in _renderers)
        {
            var rend = item.Value;
            if (rend != null)
            {
                Destroy(rend.gameObject);
            }

        }
        _renderers = new Dictionary<int, LineRenderer>();
    }

    private void ClearData()
    {
        _data = new Dictionary<int, ConstellationUnitData>();
    }    
}
