/*
 * Holds one model's identity, object type and effect prefabs, all exposed read-only, and SkinPack
 * picks skins by type or id.
 */
using UnityEngine;

/// <summary>
/// ОДНА конкретная модель одного объекта
/// </summary>
public class Skin : OverridableMonoBehaviour
{
    [SerializeField]
    private string _name;
    [SerializeField]
    private int _id = 0;
    [SerializeField]
    private bool _standart = false;
    [SerializeField]
    private PlayObjectType _objectType;
    [SerializeField]
    private ParticleSystem fx_activated;
    [SerializeField]
    private AbsorbtionFX fx_absorbtionPref;
    [SerializeField]
    private GameObject fx_destroyPref;
    [SerializeField]
    private FX_AbsorbedObject fx_absorbedPref;
    [SerializeField]
    private GameObject fx_splitPref;
    [SerializeField]
    private float _normalIntensity = 1.7f;
    [SerializeField]
    private float _activedIntensity = 3f;

    #region properties
    public AbsorbtionFX Fx_absorbtionPref { get { return fx_absorbtionPref; } }
    public ParticleSystem Fx_activated { get { return fx_activated; } }
    public GameObject Fx_destroyPref { get { return fx_destroyPref; } }
    public FX_AbsorbedObject Fx_absorbedPref { get { return fx_absorbedPref; } }
    public GameObject Fx_splitPref { get { return fx_splitPref; } }

    public string Name { get { return _name; } }
    public int Id { get { return _id; } }
    public bool Standart { get { return _standart; } }
    public PlayObjectType ObjectType { get { return _objectType; } }
    #endregion


    #region API
    public virtual void EnableActivatedMode( bool enable)
    {
        // Skins without an activation effect ignore the call.
        if (fx_activated == null)
            return;

        // Despite the intensity names, the chosen value is written as the maximum of the particle
        // start size curve, keeping the existing minimum. For example, enabling with the defaults
        // gives a range from the old minimum to 3.
        float newIntensity = enable ? _activedIntensity : _normalIntensity;
        // MainModule is a struct view onto the particle system, so assigning startSize through
        // this copy changes the system directly.
        ParticleSystem.MainModule mainModule = fx_activated.main;
        mainModule.startSize = new ParticleSystem.MinMaxCurve( mainModule.startSize.constantMin, newIntensity);
    }
    #endregion
}
