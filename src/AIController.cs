/*
 * Keeps at most one AI per TeamClass, reached through the static Instance set in Awake.
 * CreateNewAI clones either the prefab in _aiModules whose module type matches a level or a given
 * AIBase. The clone takes control of the player, is stored under the player's team and is
 * announced through OnCreateNewAI. RemoveAI and DestroyAll destroy the clones' GameObjects, and
 * StartAll and StopAll forward to each AI's level module.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIController : ControllerBase {

	public static AIController Instance {
		get;
		protected set;
	}
	/// <summary> List of AI presets prefabs </summary>
	[SerializeField] List<AILevelModuleBase> _aiModules = new List<AILevelModuleBase>();
	/// <summary> Current AI objects in world  </summary>
	private Dictionary<TeamClass, AIBase> _aiObjects = new Dictionary<TeamClass, AIBase>();

	/// <summary>
	/// Maps 1 to 4 onto Easy, Normal, Hard and Impossible; any other id, including 0 or a negative
	/// one, falls back to Easy.
	/// </summary>
	public static AILevel GetAILevelByID(int id){
		switch(id){
			case 1:
			return AILevel.Easy;
			case 2:
			return AILevel.Normal;
			case 3:
			return AILevel.Hard;
			case 4:
			return AILevel.Impossible;
			default:
			return AILevel.Easy;
		}
	}
	/// <summary>
	/// Returns the first prefab whose runtime type equals the level's module class exactly; a
	/// subclass does not match, and a level with no such prefab gives null.
	/// </summary>
	public AILevelModuleBase GetAIModulePref(AILevel level){
		switch(level){
			case AILevel.Easy:
				foreach(AILevelModuleBase aiModule in _aiModules){
					if(aiModule.GetType() == typeof(AIModuleEasy)){
						return aiModule;
					}
				}
				return null;
			case AILevel.Normal:
				foreach(AILevelModuleBase aiModule in _aiModules){
					if(aiModule.GetType() == typeof(AIModuleNormal)){
						return aiModule;
					}
				}
				return null;
			case AILevel.Hard:
				foreach(AILevelModuleBase aiModule in _aiModules){
					if(aiModule.GetType() == typeof(AIModuleHard)){
						return aiModule;
					}
				}
				return null;
			case AILevel.Impossible:
				foreach(AILevelModuleBase aiModule in _aiModules){
					if(aiModule.GetType() == typeof(AIModuleImpossible)){
						return aiModule;
					}
				}
				return null;
			default:
				return null;
		}
	}

	public event System.Action<AIBase> OnCreateNewAI;

	public Dictionary<TeamClass, AIBase> GetAIObjects(){
		return _aiObjects;
	}
	public AIBase GetAI(TeamClass teamClass){
		// A team without an AI gives null rather than a KeyNotFoundException.
		return _aiObjects.ContainsKey(teamClass) ? _aiObjects[teamClass] : null;
	}

	public AIBase CreateNewAI(Player player, AILevel level){
		TeamClass teamClass =  player.GetTeam().TeamClass;
		// A second request for a team that already has an AI returns null and creates nothing.
		if(GetAI(teamClass) != null) return null;
		AILevelModuleBase aiPref = GetAIModulePref(level);
		if(aiPref == null) return null;
		// The module prefab's whole GameObject is cloned and AIBase is looked up on the clone, so
		// the prefab needs both components on one object.
		GameObject instance = Instantiate(aiPref.gameObject);
		instance.name = "_ai_" + teamClass.ToString() + "_" + level.ToString() + "_" + instance.GetHashCode();
		AIBase component = instance.GetComponent<AIBase>();
		// Control is taken before the AI is registered and announced, so OnCreateNewAI handlers
		// see it already bound to the player.
		component.ControlPlayer(player);
		_aiObjects.Add(teamClass, component);
		OnCreateNewAI?.Invoke(component);

		return component;
	}

	public AIBase CreateNewAI(Player player, AIBase template){
		// There is no existing-team check in this overload: Dictionary.Add throws
		// ArgumentException if the team already has an AI, and the level in the name comes from
		// the template.
		TeamClass teamClass =  player.GetTeam().TeamClass;
		if(template == null) return null;
		GameObject instance = Instantiate(template.gameObject);
		instance.name = "_ai_" + teamClass.ToString() + "_" + template.GetLevel().ToString() + "_" + instance.GetHashCode();
		AIBase component = instance.GetComponent<AIBase>();
		component.ControlPlayer(player);
		_aiObjects.Add(teamClass, component);
		OnCreateNewAI?.Invoke(component);

		return component;
	}

	public void RemoveAI(TeamClass teamClass){
		if(!_aiObjects.ContainsKey(teamClass)) return;
		AIBase ai = _aiObjects[teamClass];
		// Destroy is deferred to the end of the frame, but the entry is removed at once, so GetAI
		// returns null immediately.
		Destroy(ai.gameObject);
		_aiObjects.Remove(teamClass);
	}

	public void DestroyAll(){
		foreach(KeyValuePair<TeamClass, AIBase> kvp in _aiObjects){
			// Entries whose object is already destroyed compare equal to null in Unity and are
			// skipped.
			if(kvp.Value != null){
				Destroy(kvp.Value.gameObject);
			}
		}
		// A new dictionary is assigned after the loop because removing entries inside the foreach
		// would invalidate its enumerator.
		_aiObjects = new Dictionary<TeamClass, AIBase>();
	}

	public void StartAll(){
		foreach(KeyValuePair<TeamClass, AIBase> kvp in _aiObjects){
			// GetLevelModule builds a missing module first, so starting works even on an AI that
			// has none yet.
			kvp.Value.GetLevelModule().StartAI();
		}
	}

	public void StopAll(){
		foreach(KeyValuePair<TeamClass, AIBase> kvp in _aiObjects){
			kvp.Value.GetLevelModule().StopAI();
		}
	}


	protected override void Awake () {
		base.Awake();
		// The last controller to wake becomes Instance, and destroying a controller clears it.
		Instance = this;
	}
	protected override void OnDestroy()
	{
		base.OnDestroy ();
		Instance = null;
	}


}
