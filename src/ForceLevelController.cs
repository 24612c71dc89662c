/*
 * Gives each newly created physic object a force level read from an inspector table by object
 * type, while the controller is enabled. The lookup returns the level of the first entry whose
 * type matches, or 0 when no entry matches.
 */
using UnityEngine;

public class ForceLevelController : ControllerBase {
	[SerializeField]
	private ForceLevel[] _levels;

	public static ForceLevelController Instance { get; protected set; }

	public ForceLevelController()
	{
		Instance = this;
	}

	#region Methods
	public ForceLevel[] GetLevels () {
		return _levels;
	}

	// force level
	public int GetForceLevel (PlayObjectType objType) {
		for (int i = 0; i < GetLevels().Length; i ++) {
			if (GetLevels()[i].GetObjectType() == objType) return GetLevels()[i].GetLevel();
		}
		return 0;
	}
	#endregion

	#region enable / disable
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

    public override void EnableController()
    {
        PhysicObject.OnNewPhysicObjectCreated += UpdateBodyForceLevel;

        base.EnableController();
    }

    public override void DisableController()
    {
        PhysicObject.OnNewPhysicObjectCreated -= UpdateBodyForceLevel;

        base.DisableController();
    }
	#endregion

    #region updates
    public void UpdateBodyForceLevel(PhysicObject obj)
    {
        // Overwrites any force level the body already had, using 0 for a type that is not in the
        // table.
        obj.Body.ForceLevel = GetForceLevel(obj.Type);
    }
    #endregion
}
