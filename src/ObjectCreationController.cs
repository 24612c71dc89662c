using UnityEngine;

/// <summary>
/// Holds the standard start object: what a spawn point makes when it has no layout of its own.
/// </summary>
public class ObjectCreationController : ControllerBase
{
    [SerializeField] private CreatableObjectData _startObjectTemplateStandart;

    public static ObjectCreationController Instance { get; protected set; }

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

    /// <summary>
    /// A copy of the standard template, so each spawn point keeps its own layout.
    /// </summary>
    public static CreatableObjectData GetStartObjectTemplateStandart()
    {
        if (Instance == null || Instance._startObjectTemplateStandart == null)
            return null;
        return Instance._startObjectTemplateStandart.Clone();
    }
}
