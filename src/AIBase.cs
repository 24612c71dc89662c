/*
 * Drives one Player as an AI. ControlPlayer switches the player to AI control, collects that
 * team's physics objects and attaches a difficulty module component chosen by the level.
 * UpdateObjects fills the object dictionary in full from PhysicsController. The PlayObject created
 * and removed events, subscribed in Awake, keep it current between refreshes, and a coroutine
 * rebuilds it every updateObjectsTime seconds. The level module is created lazily and is replaced
 * when the level or the controlled player changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIBase : OverridableMonoBehaviour {

	/// <summary>
	/// Seconds between full object refreshes, counted in scaled time, so the countdown stops while
	/// Time.timeScale is 0.
	/// </summary>
	public const float updateObjectsTime = 15;
	
	[SerializeField] LocalizedString str_name;
	[SerializeField] AILevel _level = AILevel.Easy;
	private AILevelModuleBase _levelModule;

	/// <summary>
	/// Same-team, non-layout physics objects keyed by GetHashCode; GetObjects hands out this
	/// dictionary by reference.
	/// </summary>
	private Dictionary<int, PhysicObject> _objects = new Dictionary<int, PhysicObject>();
	private Player _player;

	public Dictionary<int, PhysicObject> GetObjects(){
		return _objects;
	}

	public string GetName(){
		return str_name.GetText();
	}

	public AILevel GetLevel(){
		return _level;
	}

	public AILevelModuleBase GetLevelModule(){
		// Builds the module on first use, so callers get null only when the level matches no case
		// in UpdateAILevelModule.
		if(_levelModule == null){
			UpdateAILevelModule();
		}
		return _levelModule;
	}

	public Player GetPlayer(){
		return _player;
	}

	public int GetEnergy(){
		return GetPlayer() == null ? 0 : GetPlayer().GetEnergy();
	}

	public void SetLevel(AILevel level){
		// An unchanged level keeps the current module instead of rebuilding it.
		if(GetLevel() == level) return;
		_level = level;
		UpdateAILevelModule();
	}

	public void ControlPlayer(Player player){

		if(player == null) return;
		// A player of the same team class as the one already controlled is ignored, so switching
		// between two players of one team does nothing, while a player of another team replaces
		// the current one.
		if(_player != null && _player.GetTeam().TeamClass == player.GetTeam().TeamClass )return;
		_player = player;
		_player.SetControl(PlayerControlType.AI);
		UpdateObjects();
		// Rebuilding here replaces any existing module, even when the level is unchanged.
		UpdateAILevelModule();

	}

	public void StopControlPlayer(){
		_player = null;
		GetLevelModule().StopAI();
	}

	public void UpdateObjects(){
		// A fresh dictionary is assigned rather than cleared, so a reference returned earlier by
		// GetObjects keeps the old contents; with no player the result stays empty.
		_objects = new Dictionary<int, PhysicObject>();

		if(_player == null) return;

		PhysicBody[] physicBodies = PhysicsController.Instance.GetPhysicBodies();

		if(physicBodies == null) return;

		for(int i = 0; i < physicBodies.Length; i++){
			PhysicObject currentObj = physicBodies[i].Obj;
			// Layout objects and other teams' objects are skipped, the same filter CheckNewObject
			// applies.
			if(currentObj.IsLayout ) continue;
			if(currentObj.team.TeamClass != _player.GetTeam().TeamClass) continue;
			_objects.Add(currentObj.GetHashCode(), currentObj);
		}
	}

	public void UpdateAILevelModule(){
		// If a module is present, it is destroyed and a new one is built for the current level. If
		// not, a module already on the GameObject, such as one from the prefab, is adopted, and a
		// new one is built only when none exists.
		if(_levelModule){
			// Destroy is deferred, so the old module would still be found below.
			Destroy(_levelModule);
			_levelModule = null;
		}
		else _levelModule = GetComponent<AILevelModuleBase>();
		if(_levelModule != null)return;
		switch(GetLevel()){
			case AILevel.Easy:
				_levelModule = gameObject.AddComponent<AIModuleEasy>();
				break;
			case AILevel.Normal:
				_levelModule = gameObject.AddComponent<AIModuleNormal>();
				break;
			case AILevel.Hard:
				_levelModule = gameObject.AddComponent<AIModuleHard>();
				break;
			case AILevel.Impossible:
				_levelModule = gameObject.AddComponent<AIModuleImpossible>();
				break;
		}
	}

	protected void CheckNewObject(PlayObject obj){
		// IsSubclassOf is false for PhysicObject itself, so only objects of a type derived from it
		// are tracked.
		if(obj.IsLayout || !obj.GetType().IsSubclassOf(typeof(PhysicObject))) return;
		if(_player == null)return;
		int hash = obj.GetHashCode();
		// Keys already present are skipped because Dictionary.Add would throw on a duplicate.
		if(_objects.ContainsKey(hash) || obj.team.TeamClass != _player.GetTeam().TeamClass) return;
		_objects.Add(hash, (PhysicObject)obj);
	}

	protected void CheckRemovedObject(PlayObject obj){
		// No team check here: any tracked object with this hash is removed.
		if(!obj.GetType().IsSubclassOf(typeof(PhysicObject))) return;
		int hash = obj.GetHashCode();
		if(!_objects.ContainsKey(hash)) return;
		_objects.Remove(hash);
	}

	protected override void Awake(){
		base.Awake();
		// These are static events that outlive this component, hence the matching unsubscription
		// in OnDestroy.
		PlayObject.OnNewPlayObjectCreated += CheckNewObject;
		PlayObject.OnPlayObjectRemoved += CheckRemovedObject;

		StartCoroutine(UpdateObjectsTimer());
	}

	protected override void OnDestroy () {
		base.OnDestroy ();
		PlayObject.OnNewPlayObjectCreated -= CheckNewObject;
		PlayObject.OnPlayObjectRemoved -= CheckRemovedObject;
	}

	IEnumerator UpdateObjectsTimer(){
		// Example: at 60 frames per second each frame subtracts about 0.0167, so the first refresh
		// comes after roughly 15 seconds rather than at start; the loop ends only when the
		// coroutine is stopped.
		float time = updateObjectsTime;
		while(true){
			if(time <= 0){
				time = updateObjectsTime;
				UpdateObjects();
			}
			time -= Time.deltaTime;
			yield return null;
		}
	}




}
