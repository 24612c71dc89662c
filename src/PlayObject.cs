using System;
using UnityEngine;

/// <summary>
/// Anything that takes part in a match: its type, team and skin. A layout is a preview of an object
/// that is not launched yet; it raises no creation or removal events.
/// </summary>
public class PlayObject : OverridableMonoBehaviour
{
    public static event Action<PlayObject> OnNewPlayObjectCreated;
    public static event Action<PlayObject> OnPlayObjectRemoved;
    public static event Action<PlayObject> OnPlayObjectDestroyed;

    [SerializeField] private PlayObjectType _type = PlayObjectType.UnknownObject;
    [SerializeField] private Team _team = Team.NoSelect;
    [SerializeField] private bool _isLayout;
    [SerializeField] private Skin _skin;

    private bool _created;
    private bool _destroyed;

    public PlayObjectType Type { get { return _type; } set { _type = value; } }
    public Team team { get { return _team; } set { _team = value; } }
    public bool IsLayout { get { return _isLayout; } set { _isLayout = value; } }
    public Skin Skin { get { return _skin; } protected set { _skin = value; } }

    /// <summary>
    /// The type as it is sent over the network, a short of its value.
    /// </summary>
    public static PlayObjectType GetTypeById(short id)
    {
        return (PlayObjectType)id;
    }

    /// <summary>
    /// Start comes after the spawner has set team, skin and mass, so the object is announced whole.
    /// </summary>
    protected virtual void Start()
    {
        if (IsLayout)
            return;
        _created = true;
        OnCreated();
    }

    protected virtual void OnCreated()
    {
        OnNewPlayObjectCreated?.Invoke(this);
    }

    /// <summary>
    /// Removes the object from the match; OnPlayObjectDestroyed fires once, before it goes.
    /// </summary>
    public virtual void Destroy()
    {
        if (_destroyed)
            return;
        _destroyed = true;
        if (!IsLayout)
            OnPlayObjectDestroyed?.Invoke(this);
        Destroy(gameObject);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_created)
            OnPlayObjectRemoved?.Invoke(this);
    }
}
