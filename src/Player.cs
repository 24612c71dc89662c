/*
 * Holds one participant's serialized settings and runtime state: config, team, control type,
 * energy, skin pack, the owned physics objects and the object chosen for launch. Setters that
 * matter to other systems raise static events that carry the player, so one subscription hears
 * every player. Most of them raise only on an actual change, while energy and the launch selection
 * raise on every set. Owned objects are kept in a dictionary keyed by hash code. The create checks
 * scan that dictionary for energy generators and then defer to the object data's own rule.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Linq;

[Serializable]
public class Player
{
    /// <summary>
    /// These static events are shared by all players, so handlers must check which Player they
    /// receive.
    /// </summary>
    public static event Action<Player> OnEnergyValueChanged;
    public static event Action<Player> OnUpdateSelectableObject;
    public static event Action<Player> OnUpdateTeam;
    public static event Action<Player> OnUpdateLocalPlayer;// локальный игрок поменялся!
    public static event Action<Player> OnUpdateState;


    [SerializeField]
    private PlayerConfig _config = PlayerConfig.Standart;
    [SerializeField]
    private bool _isLocal = false;
    [SerializeField]
    private string _name = "NewPlayer";
    [SerializeField]
    private Sprite _icon;
    [SerializeField]
    private PlayerControlType _control = PlayerControlType.NoSelect;
    [SerializeField]
    private Team _team = Team.NoSelect;
    [SerializeField]
    private PlayerState _state = PlayerState.NotInGame;
    [SerializeField]
    private int _energy;
    [SerializeField]
    private SkinPack _skinPack;// пак скинов, выбранный игроком

    /// <summary>
    /// Keyed by each object's GetHashCode, so adding the same object twice is ignored.
    /// </summary>
    private Dictionary<int, PhysicObject> _objects = new Dictionary<int, PhysicObject>();
    private CreatableObjectData _selectedObjectToLaunch;// объект, который игрок выбрал для создания


    // конструктор для класса, создающий игрока
    public Player(PlayerControlType control, bool isLocal, PlayerState state = PlayerState.WaitForPlay)
    {
        // Name, icon, team, energy and config keep their field initializer values.
        _control = control;
        _isLocal = isLocal;
        _state = state;
    }

    #region API
    public PlayerConfig GetConfig()
    {
        return _config;
    }
    public void SetConfig(PlayerConfig config)
    {
        // A clone is stored, so later edits to the caller's config don't reach this player, but
        // GetConfig hands out the stored copy itself.
        _config = config.Clone();
    }

    public bool IsLocal
    {
        get { return _isLocal; }
        set { 
            // True only on a false-to-true switch, so setting true again or clearing to false
            // raises no event.
            bool isChange = _isLocal != value && value;
            _isLocal = value;

            if (isChange)
            {
                if (OnUpdateLocalPlayer != null)
                    OnUpdateLocalPlayer(this);
            }
        }
    }

    public bool CanCreateObject(CreatableObjectData objData)
    {
        if (objData == null || _objects == null)
            return false;

        // Each owned object carrying an EnergyGenerator component counts once, and that count plus
        // current energy go to the data's CanCreate, which decides.
        int generators = 0;
        foreach (var item in _objects)
        {
            EnergyGenerator itemGenerator = item.Value.GetComponent<EnergyGenerator>();
            if (itemGenerator != null)
                generators++;
        }

        int energyValue = GetEnergy();
        return objData.CanCreate(energyValue, generators);
    }
    public bool CanCreateObject()
    {
        // Uses the current launch selection instead of a passed argument, with the same generator
        // count.
        if (SelectedObjectToLaunch == null)
            return false;

        int generators = 0;
        foreach (var item in _objects)
        {
            EnergyGenerator itemGenerator = item.Value.GetComponent<EnergyGenerator>();
            if (itemGenerator != null)
                generators++;
        }

        int energyValue = GetEnergy();
        return SelectedObjectToLaunch.CanCreate(energyValue, generators);
    }

    public Dictionary<int, PhysicObject> GetObjects()
    {
        // Recreates the dictionary lazily so callers never receive null.
        if (_objects == null)
            _objects = new Dictionary<int, PhysicObject>();

        return _objects;
    }
    public List<PhysicObject> GetObjectsList()
    {
        return GetObjects().Values.ToList();
    }

    // получить случайный объект игрока
    public PhysicObject GetRandomObject(PlayObjectType type)
    {
        List<PhysicObject> objects = GetObjectsList();

        if (objects == null || objects.Count == 0)
            return null;


        List<PhysicObject> objectsNew = new List<PhysicObject>();

        // UnknownObject acts as a wildcard that takes the whole list, while other types filter out
        // nulls and mismatches.
        if (type == PlayObjectType.UnknownObject)
            objectsNew = objects;
        else
        {
            for (int i = 0; i < objects.Count; i++)
            {
                PhysicObject obj = objects[i];
                if (obj != null && obj.Type == type)
                    objectsNew.Add(obj);
            }
        }

        if (objectsNew.Count == 0)
            return null;


        // Unity's integer Random.Range excludes the upper bound, so with 3 matches the index is 0,
        // 1 or 2.
        int random = UnityEngine.Random.Range(0, objectsNew.Count);

        return objectsNew[random];
    }
    public List<PhysicObject> GetObjectsList(PlayObjectType objType)
    {
        List<PhysicObject> list = new List<PhysicObject>();

        if (_objects != null)
        {
            foreach (var item in _objects)
            {
                PhysicObject obj = item.Value;

                // Unlike the parameterless overload, only objects whose team class matches this
                // player's current team are returned.
                if (obj != null && obj.team.TeamClass == GetTeam().TeamClass)
                    if (obj.Type == objType
                        || objType == PlayObjectType.UnknownObject)
                    {
                        list.Add(obj);
                    }
            }
        }
       
        return list;
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }
    public Sprite Icon
    {
        get { return _icon; }
        set { _icon = value; }
    }
    public PlayerState GetState()
    {
        return _state;
    }
    public void SetState(PlayerState state)
    {
        // Assigning the current state again raises nothing.
        if (state != _state)
        {
            _state = state;
            if (OnUpdateState != null)
                OnUpdateState(this);
        }
    }
    public PlayerControlType GetControl()
    {
        return _control;
    }
    public void SetControl(PlayerControlType value)
    {
        _control = value;
    }
    public Team GetTeam()
    {
        return _team;
    }
    public void SetTeam(Team value)
    {
        // Change is judged by team Id, but a clone is stored on every call.
        bool isChange = value.Id != GetTeam().Id;

        _team = value.Clone();

        if (isChange)
        {
            if (OnUpdateTeam != null)
                OnUpdateTeam(this);
        }
    }

    public int GetEnergy()
    {
        return _energy;
    }
    public void SetEnergy(int value)
    {
        // Only the upper bound is enforced here, and the event fires even when the value is
        // unchanged.
        if (value > GetConfig().GetMaxEnergy())
            value = GetConfig().GetMaxEnergy();

        _energy = value;

        if (OnEnergyValueChanged == null)
            return;

        OnEnergyValueChanged(this);
    }
    public int DecreaseEnergy(int value)
    {
        // The amount is clamped into 0 to current energy, so energy never goes negative through
        // this path. For example, energy 5 with a request of 8 takes 5, leaves 0 and returns 5.
        if (value < 0)
            value = 0;
        else if (value > _energy)
            value = _energy;

        int newValue = _energy - value;

        SetEnergy(newValue);

        // Returns the amount actually removed, which can be less than requested.
        return value;
    }

    public void UpdateLocalName()
    {
        if (!IsLocal)
            return;

        string newName = ApplicationController.Instance.GetLocalPlayerName();
        _name = newName;
    }

    public SkinPack GetSkinPack()
    {
        // The standard pack for the team at first access is cached, and a later team change keeps
        // it until SetSkinPack replaces it.
        if (_skinPack == null)
            _skinPack = SkinController.Instance.GetStandartTeamSkinPack(  GetTeam() );

        return _skinPack;
    }
    public void SetSkinPack(SkinPack pack)
    {
        _skinPack = pack;
    }

    public CreatableObjectData SelectedObjectToLaunch
    {
        get { return _selectedObjectToLaunch; }
        set {
            // Every assignment raises OnUpdateSelectableObject, even for the same value.
            _selectedObjectToLaunch = value;

            if (OnUpdateSelectableObject == null)
                return;

            OnUpdateSelectableObject(this);
        }
	}
    public void AddObject(PhysicObject obj)
    {
        int objectId = obj.GetHashCode();

        Dictionary<int, PhysicObject> dict = GetObjects();
        // Duplicate keys are skipped silently instead of throwing from Dictionary.Add.
        if (dict.ContainsKey(objectId))
            return;

        _objects.Add(objectId, obj);
    }
    public void RemoveObject(PhysicObject obj)
    {
        if (obj == null)
            return;

        int objectId = obj.GetHashCode();
        RemoveObject(objectId);
    }
    public void RemoveObject(int id)
    {
        Dictionary<int, PhysicObject> dict = GetObjects();
        if (dict.ContainsKey(id))
            _objects.Remove(id);
    }

    public void ClearObjects()
    {
        // Replaces the dictionary instead of clearing it, so a dictionary obtained earlier from
        // GetObjects keeps its old contents.
        _objects = new Dictionary<int, PhysicObject>();
    }
    #endregion
}
