/*
 * Tracks each team's energy: it looks up object creation costs from serialized counters, credits
 * energy from generators on a timed tick, from kills and from finished absorptions, and charges
 * energy when objects are created and launched. Generators enter and leave the registry through
 * the PlayObject creation and removal events subscribed in EnableController, and the registry is
 * emptied when a game starts. UpdateMe counts down a time-scaled timer and then runs
 * UpdateGeneration, which sums each ready generator's output per team before crediting it. All
 * three kinds of credit go through AddEnergyToPlayer, which floors the amount and raises events
 * before and after the change. Awake must run before any cost lookup, because it builds the
 * counter dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Linq;

public class EnergyController : ControllerBase {
	#region Variables

	// private
	private float _updateGenTime;
	/// <summary>
	/// When false, UpdateKillEvent grants nothing; toggled by Enable_GetEnergyByKill.
	/// </summary>
	private bool _getEnergyByKill = true;

	/// <summary>
	/// Inspector list of counters; only the first counter for each object type reaches the lookup
	/// dictionary.
	/// </summary>
	[SerializeField]
	private List<EnergyCounter> _energyCountersList = new List<EnergyCounter>();

	private Dictionary<PlayObjectType, EnergyCounter> _energyCounters = new Dictionary<PlayObjectType, EnergyCounter>();	

	/// <summary>
	/// Keyed by the EnergyGenerator's own hash code, which AddNewGenerator and RemoveGenerator both
	/// compute the same way.
	/// </summary>
	protected Dictionary<int, EnergyGenerator> _generators = new Dictionary<int, EnergyGenerator>();

    /// <summary>
    /// Running per-team sum of generated energy, added to on every generation tick.
    /// </summary>
    private Dictionary<Team, float> _totalGenerated = new Dictionary<Team, float>();
	/// <summary>
	/// Per-tick scratch sums per team, emptied at the end of each UpdateGeneration.
	/// </summary>
	private Dictionary<Team, float> _lastSummGenerated = new Dictionary<Team, float>();
    
    // public
    public float energyFromStableOrbitObjectsFactor = 2.0f;
	public float updateGenerationFrequency = 1.0f;
    
    [SerializeField]
    private float energyFromKilledObjectsRateMin = 0.25f;
    [SerializeField]
    private float energyFromKilledObjectsRateMax = 0.35f;
    [SerializeField]
    private float energyFromAbsorbedMassRateMin = 0.1f;
    [SerializeField]
    private float energyFromABsorbedMassRateMax = 0.2f;
    [SerializeField]
    private float bonusEnergyFromKilledGenerator = 100.0f;
    [SerializeField]
    private float minMassToStartEnergyBonusCounter = 25.0f;

	#region events
	public event Action<EnergyGenerator> OnGenerateEnergy;

	public event Action<PhysicObject, PhysicObject, int> OnGetEnergyByKilledObject;

	public event Action<AbsorbtionData, int> OnGetEnergyByAbsorbObject;

	public event Action<EnergyGenerator, int> OnGetTotalEnergyFromGenerator;

	public event Action<Orbit> OnGetEnergyFromOrbitObject;
	
	public event Action<Player, int> OnAddEnergyToPlayer;

	public event Action<Player, int> OnTryAddEnergyToPlayer;
    
	public event Action<Player, int> OnDecreasePlayerEnergy;

	public event Action<PhysicObject, int> OnCreateNewObject;
	#endregion
	#endregion

	#region Properties
	public static EnergyController Instance { get; protected set; }
	/// <summary>
	/// UnityEngine.Random.Range with floats includes both ends, so with the defaults the rate lies
	/// in 0.25 to 0.35.
	/// </summary>
	public float GetEnergyFromKilledRate() {
        return UnityEngine.Random.Range(energyFromKilledObjectsRateMin, energyFromKilledObjectsRateMax);
    }
    public float GetEnergyFromAbsorbedMassRate() {
        return UnityEngine.Random.Range(energyFromAbsorbedMassRateMin, energyFromABsorbedMassRateMax);
    }

	/// <summary>
	/// The energy grows with the square root of the mass, so large masses give diminishing returns;
	/// for example, mass 16 with factor 2 gives (1 + 4) * 2 = 10, and mass 0 still gives 2.
	/// </summary>
	public float CalculateOrbitObjectGetEnergy(float mass) {
		return (1 + Mathf.Sqrt(mass)) * energyFromStableOrbitObjectsFactor;
	}
	public Dictionary<PlayObjectType, EnergyCounter> EnergyCounters { get { return _energyCounters; } }
	
	public bool CorrectObjectType (PlayObjectType type) {
		return EnergyCounters.ContainsKey(type);
	}
			
	public bool IsGetEnergyByKill { get { return _getEnergyByKill; } }
			
	// получить необходимую энергию для создания объекта
	public int GetStandartEnergyCost(PlayObjectType type, int mass) {
		if (!CorrectObjectType(type)) return 0;		
		return EnergyCounters[type].GetEnergyCost(mass);
	}
	
	// может ли объект создаться, используя имеющуюся энергию?
    public bool HaveEnergy(PlayObjectType type, int mass, int energy) {
		if (!CorrectObjectType(type)) return false;
		float cost = GetStandartEnergyCost(type, mass);
		if (cost > energy) return false;
		return true;
	}

	// генераторы
	public Dictionary<int, EnergyGenerator> Generators { get { return _generators; } }
	
	/// <summary>
	/// Keeps only generators whose body mass is above 0, and it matches on TeamClass rather than on
	/// the Team instance.
	/// </summary>
	public List<EnergyGenerator> GetGeneratorsByTeam (Team team) {
		List<EnergyGenerator> genList = new List<EnergyGenerator>();
        foreach(KeyValuePair<int, EnergyGenerator> gen in Generators) {
            if (gen.Value.Obj.Body.Mass > 0 && gen.Value.Obj.team.TeamClass == team.TeamClass) genList.Add(gen.Value);
        }
        return genList;
	}
	
	public Dictionary<Team, float> TotalGenerated { get { return _totalGenerated; } }
    #endregion
    
    /// <summary>
    /// Instance is set here as well as in Awake, so it is available before Awake runs.
    /// </summary>
    public EnergyController() {
		Instance = this;
	}
	
	#region enable / disable
	protected override void Awake() {
		base.Awake();
		Instance = this;
		// Must follow base.Awake so that the cost lookups have their table before any caller uses
		// them.
		CreateEnergyCounterDictionary();
	}
	
	protected override void  OnDestroy() {
		base.OnDestroy();
		Instance = null;
	}
	
	/// <summary>
	/// Multicast handlers run in subscription order, so on creation a generator is registered
	/// first, then gets its production factor, then its bonus counter may start.
	/// </summary>
	public override void  EnableController() {		
		PlayObject.OnNewPlayObjectCreated += AddNewGenerator;
		PlayObject.OnNewPlayObjectCreated += UpdateEnergyProduction;
		PlayObject.OnNewPlayObjectCreated += TryStartEnergyBonusCounter;
		PlayObject.OnPlayObjectRemoved += RemoveGenerator;
		PhysicObject.OnKilled += UpdateKillEvent;
		GameControllerBase.OnGameStarted += RemoveAll;
		AbsorbtionController.OnAbsorbtionEnded += UpdateEndAbsorbtionEvent;

		base.EnableController();
	}
	
	/// <summary>
	/// Each handler added in EnableController is removed here; a left-over handler would credit or
	/// register twice after a re-enable.
	/// </summary>
	public override void  DisableController() {		
		PlayObject.OnNewPlayObjectCreated -= AddNewGenerator;
		PlayObject.OnNewPlayObjectCreated -= UpdateEnergyProduction;
		PlayObject.OnNewPlayObjectCreated -= TryStartEnergyBonusCounter;
		PlayObject.OnPlayObjectRemoved -= RemoveGenerator;
		PhysicObject.OnKilled -= UpdateKillEvent;
		GameControllerBase.OnGameStarted -= RemoveAll;
		AbsorbtionController.OnAbsorbtionEnded -= UpdateEndAbsorbtionEvent;

		base.DisableController();
	}
	#endregion
	
	#region update
	/// <summary>
	/// The timer only runs while enabled and is scaled by PhysicsController.TimeFactor; with
	/// frequency 1 and a factor of 0.5, a tick happens about every 2 real seconds.
	/// </summary>
	public override void  UpdateMe() {
		base.UpdateMe();
		if(!IsEnabled) return;
		
		if (_updateGenTime <= 0) {
			_updateGenTime = updateGenerationFrequency;			
			UpdateGeneration();						
		}		
		
		_updateGenTime -= Time.deltaTime * PhysicsController.TimeFactor;		
	}
	#endregion
    
    #region enable / disable
	public void Enable_GetEnergyByKill (bool enable) {
		_getEnergyByKill = enable;
	
	}
	#endregion
	#region generation
	/// <summary>
	/// Duplicate types in the list are skipped, so the first counter for a type wins.
	/// </summary>
	private void CreateEnergyCounterDictionary () {
		_energyCounters = new Dictionary<PlayObjectType, EnergyCounter>();
		foreach (EnergyCounter counter in _energyCountersList) {			
			if (!_energyCounters.ContainsKey(counter.GetObjectType())) _energyCounters.Add(counter.GetObjectType(), counter);
		}
	}
	
		
	private void UpdateGeneration () {
		
		if (_lastSummGenerated == null) _lastSummGenerated = new Dictionary<Team, float>();
		
		// суммируем генерацию
		foreach (KeyValuePair<int, EnergyGenerator> gen in _generators) {
            EnergyGenerator generator = gen.Value;
			// Only ready generators count, and orbit energy is truncated to an int before
			// Generate, so 10.9 becomes 10.
			if (generator.ReadyToGenerate) {
			    float energyFromOrbitObjects = GetEnergyFromStableOrbitObjects (generator);
				
				Team generatorTeam = generator.Obj.team;
				int realGenerate = GenerateEnergy (generator, (int)energyFromOrbitObjects);
				if (OnGetTotalEnergyFromGenerator != null) OnGetTotalEnergyFromGenerator (generator, realGenerate);
				// Adds outputs up per team; two team generators giving 5 and 7 credit 12 in a
				// single call.
				if (_lastSummGenerated.ContainsKey(generatorTeam)) {
					_lastSummGenerated[generatorTeam] += realGenerate;
				} else {
					_lastSummGenerated.Add (generatorTeam, realGenerate);
				}				
			}
		}
		            
		// Each team's tick sum is added to its running total and then credited; the float is
		// floored inside AddEnergyToPlayer.
		foreach (KeyValuePair<Team, float> teamGenerated in _lastSummGenerated) {
			if (_totalGenerated.ContainsKey(teamGenerated.Key)) {
				_totalGenerated[teamGenerated.Key] += teamGenerated.Value;
			} else {
				_totalGenerated.Add (teamGenerated.Key, teamGenerated.Value);
			}
			
			AddEnergyToPlayer (teamGenerated.Key, teamGenerated.Value);		
		}
		// Cleared so that the next tick starts from zero and does not credit the same output
		// again.
		_lastSummGenerated.Clear();

	}
	
	/// <summary>
	/// Sums the energy of every stable orbit dominated by the generator's object, matched by that
	/// object's hash code; an orbit without an object adds 0. The orbit event fires as a side
	/// effect, so calling this outside the tick also raises it.
	/// </summary>
	public float GetEnergyFromStableOrbitObjects(EnergyGenerator generator) {
		float energyFromOrbitObjects = 0;
		List<Orbit> orbitList = OrbitController.Instance.GetStableOrbits();
		
		for(int i = 0; i < orbitList.Count; i ++) {
			Orbit orbit = orbitList[i];
			int genHash = generator.Obj.GetHashCode();
			
			if(orbit.IsDominant(genHash)) {
				float orbitObjEnergy = (orbit.GetObject() != null) ? CalculateOrbitObjectGetEnergy (orbit.GetObject().Body.Mass) : 0;
				energyFromOrbitObjects += orbitObjEnergy;
				
				if (orbitObjEnergy > 0) {                    
				    if (OnGetEnergyFromOrbitObject != null) OnGetEnergyFromOrbitObject (orbit);
				}
			}
		}
		return energyFromOrbitObjects;
	}
	#endregion

	#region events
	/// <summary>
	/// Gives nothing when kill energy is off, either object is null or the killer is not flagged to
	/// earn from kills; otherwise the killer's team gets the victim's mass times a random rate,
	/// plus a flat bonus for a killed generator.
	/// </summary>
	private void UpdateKillEvent(PhysicObject killer, PhysicObject obj, ObjectKillType killType) {
		if (!_getEnergyByKill || killer == null || obj == null) return;		
		if (!killer.GetEnergyByKilledObject) return;
		
		float energy = obj.Body.Mass * GetEnergyFromKilledRate();

        EnergyGenerator killedGenerator = obj.gameObject.GetComponent<EnergyGenerator>();
        if (killedGenerator != null)
        {
            energy += bonusEnergyFromKilledGenerator;
        }
        // The minimum of 1 is applied before the bonus multiplier; for example, mass 40 at rate
        // 0.3 gives 12, a generator makes it 112, and a bonus rate of 1.5 makes it 168.
        if (energy < 1f) energy = 1f;
        EnergyBonusCounter energyBonusCounter = obj.GetComponent<EnergyBonusCounter>();
        if (energyBonusCounter != null) energy *= energyBonusCounter.GetCurrentEnergyRate();
        AddEnergyToPlayer (killer.team, energy);
        
        // The event gets the value truncated toward zero, which equals the floored amount credited
        // for positive energy.
        if (OnGetEnergyByKilledObject != null) OnGetEnergyByKilledObject (killer, obj, (int)energy);
	}
	
	/// <summary>
	/// Credits absorbed mass times a random rate, for example 30 * 0.15 = 4.5, of which 4 is
	/// credited; nothing happens without an absorber.
	/// </summary>
	private void UpdateEndAbsorbtionEvent (AbsorbtionData data) {
		if (data.absorber == null) return;
		
		float energy = data.totalAbsorbedMass * GetEnergyFromAbsorbedMassRate();
        AddEnergyToPlayer (data.absorber.team, energy);
        if (OnGetEnergyByAbsorbObject != null) OnGetEnergyByAbsorbObject (data, (int)energy);
	}
    #endregion
    #region adds
    /// <summary>
    /// With no player for the team, nothing changes and no events fire. Flooring turns 4.9 into 4
    /// and -0.5 into -1; the try event sees the amount before SetEnergy and the add event sees it
    /// after.
    /// </summary>
    public void AddEnergyToPlayer(Team team, float energy) {
        PlayerController playControl = PlayerController.Instance;
        Player player = playControl.GetPlayer(team);
        if (player == null) return;
        int roundedEnergy = Mathf.FloorToInt(energy);
        if (OnTryAddEnergyToPlayer != null) OnTryAddEnergyToPlayer (player, roundedEnergy);
        player.SetEnergy(player.GetEnergy() + roundedEnergy);
        if (OnAddEnergyToPlayer != null) OnAddEnergyToPlayer (player, roundedEnergy);        
    }
    #endregion
	#region updates
	/// <summary>
	/// Copies the owning player's configured production factor onto a newly created generator; it
	/// is skipped when there is no generator or no player.
	/// </summary>
	private void UpdateEnergyProduction (PlayObject obj) {
		EnergyGenerator gen = obj.GetComponent<EnergyGenerator>();
		if (!gen) return;
				
		Player player = PlayerController.Instance.GetPlayer(gen.Obj.team);
		if (player == null) return;
		gen.SetEnergyProductionFactor(player.GetConfig().GetEnergyProductionFactor());
	}
    
    /// <summary>
    /// Starts the bonus counter only for objects of a PhysicObject subclass with mass of at least
    /// the minimum (25 by default) that carry an EnergyBonusCounter; IsSubclassOf is false for
    /// PhysicObject itself.
    /// </summary>
    private void TryStartEnergyBonusCounter(PlayObject obj) {
        if (!obj.GetType().IsSubclassOf (typeof(PhysicObject))) return;
        PhysicBody body = ((PhysicObject)obj).Body;
        if (body.Mass < minMassToStartEnergyBonusCounter) return;

        EnergyBonusCounter counter = obj.GetComponent<EnergyBonusCounter>();
        if (counter == null) return;
        counter.StartCounter();
    }
	#endregion
    #region Add, Remove
	// генераторы
	public void AddNewGenerator (PlayObject obj) {
		EnergyGenerator gen = obj.GetComponent<EnergyGenerator>();
		if (!gen) return;

        // Removing first means that registering the same generator again replaces the entry
        // instead of making Add throw.
        int key = gen.GetHashCode();
		if (_generators.ContainsKey(key)) _generators.Remove(key);
		_generators.Add(key, gen); 
	}
	
	/// <summary>
	/// Null objects, objects without a generator and unregistered generators are all ignored.
	/// </summary>
	public void RemoveGenerator (PlayObject obj) {
		if (obj == null) return;
		EnergyGenerator gen = obj.GetComponent<EnergyGenerator>();
		if (!gen) return;

        int key = gen.GetHashCode();
		if (_generators.ContainsKey(key)) _generators.Remove(key);
	}
    
    public void RemoveAll()
    {
        // Replaces the dictionary instead of clearing it; this runs on every game start through
        // OnGameStarted.
        _generators = new Dictionary<int, EnergyGenerator>();
    }
    #endregion
    #region Objects
    /// <summary>
    /// The cost depends on how many StarGiant objects the player owns. A shortfall removes the
    /// selected layout and returns null before anything launches, and the charge happens only after
    /// a successful launch.
    /// </summary>
    public PhysicObject CreateAndLaunchPhysicObject(Player player, Vector3 pos, Vector3 direction, float impulse) {
		if (player == null || player.SelectedObjectToLaunch == null) return null;

        CreatableObjectData creatableObj = player.SelectedObjectToLaunch;
        PlayObjectType type = creatableObj.GetLayout(true).Type;
        float mass = creatableObj.GetMass();
		int totalCost = creatableObj.GetTotalEnergyCost(player.GetObjectsList(PlayObjectType.StarGiant).Count);
		if (mass <= 0) return null;
		if (player.GetEnergy() < totalCost) {
            creatableObj.RemoveLayout();
			return null;
		}

        PhysicObject physObj = ObjectLauncher.Launch(player, pos, direction, impulse);
        int spendedEnergy = DecreaseEnergy(player, totalCost);
		if (OnCreateNewObject != null) OnCreateNewObject (physObj, spendedEnergy);
		return physObj;			
	}
    
    /// <summary>
    /// Same flow as the overload above, but the data is passed in instead of being taken from the
    /// player's selection.
    /// </summary>
    public PhysicObject CreateAndLaunchPhysicObject(Player player, CreatableObjectData creatableObj, Vector3 pos, Vector3 direction, float impulse) {
		if (player == null) return null;

        PlayObjectType type = creatableObj.GetLayout(true).Type;
        float mass = creatableObj.GetMass();
		int totalCost = creatableObj.GetTotalEnergyCost(player.GetObjectsList(PlayObjectType.StarGiant).Count);
		if (mass <= 0) return null;
		if (player.GetEnergy() < totalCost) {
            creatableObj.RemoveLayout();
			return null;
		}
       
        PhysicObject physObj = ObjectLauncher.Launch(player, creatableObj, pos, direction, impulse);
        int spendedEnergy = DecreaseEnergy(player, totalCost);
		if (OnCreateNewObject != null) OnCreateNewObject (physObj, spendedEnergy);
		return physObj;
	}

    #endregion
    #region methods
    /// <summary>
    /// Returns what the player actually lost, while the event reports the requested amount.
    /// </summary>
    public int DecreaseEnergy (Player player, int energy) {
		int realDecrease = player.DecreaseEnergy(energy);
		if (OnDecreasePlayerEnergy != null) OnDecreasePlayerEnergy (player, energy);
		return realDecrease;
	}
    
    /// <summary>
    /// The event fires after Generate, so listeners see the generator in its post-generation state.
    /// </summary>
    public int GenerateEnergy(EnergyGenerator generator, int energyFromOrbitObjects) {
		int generate = generator.Generate(energyFromOrbitObjects);	
		if (OnGenerateEnergy != null) OnGenerateEnergy (generator);	
        return generate;
	}
    #endregion
}
