using System;
using UnityEngine;

/// <summary>
/// Mass, size and motion of a physic object. ActingForce is the velocity the forces have built up,
/// ActingMove a steady move on top of it; PhysicsController moves the body by both.
/// </summary>
public class PhysicBody : OverridableMonoBehaviour
{
    public static event Action<PhysicBody> OnMassChanged;
    public static event Action<PhysicBody> OnNullMass;

    [SerializeField] private float _mass = 10f;
    [SerializeField] private float _sizeFactor = 1f;
    [SerializeField] private float _density = 1f;

    private PhysicObject _obj;

    public PhysicObject Obj
    {
        get
        {
            if (_obj == null)
                _obj = GetComponent<PhysicObject>();
            return _obj;
        }
    }

    public Transform ThisTransform { get { return transform; } }

    /// <summary>
    /// Never below 0. OnNullMass fires when the mass reaches 0.
    /// </summary>
    public float Mass
    {
        get { return _mass; }
        set
        {
            float old = _mass;
            _mass = value > 0f ? value : 0f;
            if (old == _mass)
                return;
            OnMassChanged?.Invoke(this);
            if (_mass <= 0f)
                OnNullMass?.Invoke(this);
        }
    }

    public float Density { get { return _density; } }
    public int ForceLevel { get; set; }
    public Vector2 ActingForce { get; private set; }
    public Vector3 ActingMove { get; private set; }
    public Vector3 CorrectionForce { get; set; }
    public bool IsStay { get { return ActingForce == Vector2.zero; } }
    public float ActingForceFactor { get { return ActingForce.magnitude; } }

    /// <summary>
    /// Where the acting force takes the body in one gravity update.
    /// </summary>
    public Vector3 NextForcePosition
    {
        get { return transform.position + (Vector3)(ActingForce * PhysicsController.updateGravityFrequency); }
    }

    /// <summary>
    /// The diameter of a body of this mass and size factor 1.
    /// </summary>
    public static float GetStandartScaleByMass(float mass)
    {
        return Mathf.Sqrt(mass);
    }

    public float GetSize()
    {
        return transform.localScale.x;
    }

    public float GetSizeFactor()
    {
        return _sizeFactor;
    }

    public void UpdateSizeFactor(float factor)
    {
        _sizeFactor = factor;
    }

    public void UpdateSizeRelativeToMass()
    {
        transform.localScale = Vector3.one * (GetStandartScaleByMass(_mass) * _sizeFactor);
    }

    public void AddForce(Vector2 force)
    {
        ActingForce += force;
    }

    public void SetForce(Vector2 force)
    {
        ActingForce = force;
    }

    public void StopForce()
    {
        ActingForce = Vector2.zero;
    }

    public void Move(Vector3 dir, float speed)
    {
        ActingMove = dir.normalized * speed;
    }

    public void StopMove()
    {
        ActingMove = Vector3.zero;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        PhysicsController.AddBody(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        PhysicsController.RemoveBody(this);
    }
}
