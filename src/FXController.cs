/*
 * Spawns visual effects in response to the absorption, kill, split and launch events subscribed in
 * EnableController. Absorption effects are kept in a dictionary keyed by the absorption data's
 * hash code, so that the matching effect can be ended when that absorption ends. Starting an
 * absorption also puts both objects' skins into activated mode, and ending one turns the mode off
 * for each object only if it is no longer in any absorption. Kill, split and launch effects are
 * one-shot instances that are not tracked afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class FXController : ControllerBase {
    #region Variables
	// per project
	public ParticleSystem splitExplosionFX;
    public AbsorbtionFX absorbtionFX;
    public GameObject createObjectFX;
    public GameObject startLaunchFX;
    #endregion
    /// <summary>
    /// Live absorption effects, added in CreateNewAbsorbtionFX and removed in DestroyAbsorbtionFX
    /// under the same key.
    /// </summary>
    Dictionary<int, AbsorbtionFX> absorbtionObjects = new Dictionary<int, AbsorbtionFX>();
    
    #region Properties
	public static FXController Instance { get; protected set; }
    #endregion
    
    #region Enable / Disable
    protected override void Awake() {
		base.Awake();
		Instance = this;
	}
	
	protected override void  OnDestroy() {
		base.OnDestroy();
		Instance = null;
	}
	
	public override void  EnableController() {
		// On start the effect is created before activated mode is turned on, because handlers run
		// in subscription order.
		AbsorbtionController.OnNewAbsorbtionStarted += new System.Action<AbsorbtionData>(CreateNewAbsorbtionFX);        
		AbsorbtionController.OnNewAbsorbtionStarted += new System.Action<AbsorbtionData>(EnableActivatedModeFX);
        AbsorbtionController.OnAbsorbtionEnded += new System.Action<AbsorbtionData>(DestroyAbsorbtionFX);
		AbsorbtionController.OnAbsorbtionEnded += new System.Action<AbsorbtionData>(DisableActivatedModeFX);
		PhysicObject.OnKilled += new System.Action<PhysicObject, PhysicObject, ObjectKillType>(OnObjectKilled);
        ObjectLauncher.OnLaunchNewObject += new System.Action<PhysicObject>(CreateStartLaunchFX);

        // Split effects are hooked up only if DamageController exists when this controller is
        // enabled.
        if (DamageController.Instance != null)
        {
			DamageController.Instance.OnCreateNewSplit += new System.Action<SplitData> (CreateNewSplitFX);
        }
		
		base.EnableController();
	}
	
	public override void  DisableController() {
		
		// Removing a newly built delegate works, because delegate equality compares target and
		// method.
		AbsorbtionController.OnNewAbsorbtionStarted -= new System.Action<AbsorbtionData>(CreateNewAbsorbtionFX);        
		AbsorbtionController.OnNewAbsorbtionStarted -= new System.Action<AbsorbtionData>(EnableActivatedModeFX);
        AbsorbtionController.OnAbsorbtionEnded -= new System.Action<AbsorbtionData>(DestroyAbsorbtionFX);
		AbsorbtionController.OnAbsorbtionEnded -= new System.Action<AbsorbtionData>(DisableActivatedModeFX);
		PhysicObject.OnKilled -= new System.Action<PhysicObject, PhysicObject, ObjectKillType>(OnObjectKilled);
        ObjectLauncher.OnLaunchNewObject -= new System.Action<PhysicObject>(CreateStartLaunchFX);

        if (DamageController.Instance != null)
        {
			DamageController.Instance.OnCreateNewSplit -= new System.Action<SplitData> (CreateNewSplitFX);
		}
		
		base.DisableController();
	}

    #endregion
    #region events
    public void EnableActivatedModeFX (AbsorbtionData data) {
        data.donar.Skin.EnableActivatedMode(true);
		data.absorber.Skin.EnableActivatedMode(true);
    }    

    public void DisableActivatedModeFX (AbsorbtionData data) {
		// Objects still in another absorption keep activated mode on, so overlapping absorptions
		// do not switch it off early.
		if (data.donar != null && !AbsorbtionController.Instance.ObjectInAbsorbtion(data.donar)) data.donar.Skin.EnableActivatedMode(false);		
		if (data.absorber != null && !AbsorbtionController.Instance.ObjectInAbsorbtion(data.absorber)) data.absorber.Skin.EnableActivatedMode(false);		
	}

    public void CreateNewAbsorbtionFX(AbsorbtionData data)
    {
        // Clears any effect already stored under this key, so the Add below does not throw for a
        // repeated key.
        DestroyAbsorbtionFX(data);
        
        int key = data.GetHashCode();
       
        Transform donarTranc = data.donar?.transform;
        Transform absorberTranc = data.absorber?.transform;

        // The prefab comes from the donor's skin; without one, no effect is made and nothing is
        // stored.
        AbsorbtionFX absorbtionPref = data.donar.Skin.Fx_absorbtionPref;
        if (absorbtionPref == null) return;

        GameObject absorbtionObj = GameObject.Instantiate(absorbtionPref.gameObject);
        // Parented to the donor with zero local position and unit local scale, so the effect
        // follows and scales with the donor while aiming at the absorber.
        absorbtionObj.transform.SetParent(donarTranc);
        absorbtionObj.transform.localPosition = Vector3.zero;
		absorbtionObj.transform.localScale = Vector3.one;
        AbsorbtionFX absorbtionScript = absorbtionObj.GetComponent<AbsorbtionFX>();
        absorbtionScript.target = absorberTranc;
        absorbtionScript.data = data;
        absorbtionObjects.Add(key, absorbtionScript);
    }

    private void OnObjectKilled(PhysicObject killer, PhysicObject obj, ObjectKillType killType) {
        // Only the Absorb and Destroy kill types spawn an effect; every other type does nothing.
        switch(killType) {
            case ObjectKillType.Absorb:
                CreateAbsorbedFX (killer, obj);                
                break;
            case ObjectKillType.Destroy:
                CreateNewDestroyFX (obj);                
                break;
        }        
    }
    
    public void CreateNewDestroyFX(PlayObject obj) {
        if (obj == null) return;
        
        GameObject objDestroyPref = obj.Skin.Fx_destroyPref;
        if (objDestroyPref == null) return;
        // Objects with a zero x scale get no effect.
        if (obj.transform.lossyScale.x == 0) return;
        GameObject destroyInstance = GameObject.Instantiate(objDestroyPref);
        destroyInstance.transform.position = obj.transform.position;
        // The instance has no parent, so setting localScale to the object's lossyScale reproduces
        // the object's world size.
        destroyInstance.transform.localScale = obj.transform.lossyScale;
    }
    
    public void CreateAbsorbedFX(PhysicObject absorber, PhysicObject donar) {
        if (donar == null || absorber == null) return;
        
        FX_AbsorbedObject objAbsorbedPref = donar.Skin.Fx_absorbedPref;
        if (objAbsorbedPref == null) return;
        if (donar.transform.lossyScale.x == 0) return;

        GameObject absorbedInstance = GameObject.Instantiate(objAbsorbedPref.gameObject);
        absorbedInstance.transform.position = donar.transform.position;
        absorbedInstance.transform.localScale = donar.transform.lossyScale;
        FX_AbsorbedObject absorbedScript = absorbedInstance.GetComponent<FX_AbsorbedObject>();
        // The effect starts at the donor and is sent toward the absorber's game object.
        absorbedScript.MoveTo(absorber.gameObject);
    }
    
    public void CreateNewSplitFX (SplitData data) {
        if (data.main == null) return;
        GameObject splitPref = data.main.Obj.Skin.Fx_splitPref;
        if (splitPref == null || data.mass == 0) return;

        GameObject splitInstance = GameObject.Instantiate(splitPref);
        splitInstance.transform.position = data.point;
        // Scales with the square root of the split mass, so mass 4 gives scale 2; mass 0 has
        // already returned.
        float scaleMod = Mathf.Sqrt(data.mass);
        splitInstance.transform.localScale = new Vector3(scaleMod, scaleMod, scaleMod);
    }
    
    /// <summary>
    /// Calls End only if the effect object still exists, but removes the key in either case, so a
    /// later start can reuse it.
    /// </summary>
    public void DestroyAbsorbtionFX(AbsorbtionData data) {
        int key = data.GetHashCode();
        if (absorbtionObjects.ContainsKey(key)) {
            AbsorbtionFX absorbtionScript = absorbtionObjects[key];
            if (absorbtionScript != null) absorbtionScript.End();
            absorbtionObjects.Remove(key);
        }
    }

    public void CreateStartLaunchFX (PhysicObject obj)
    {
        if (startLaunchFX == null)
            return;

        // One-shot effect at the launched object's position, not parented to it.
        GameObject fx = GameObject.Instantiate(startLaunchFX);
        fx.transform.position = obj.transform.position;
    }
    #endregion
}
