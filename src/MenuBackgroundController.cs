/*
 * Shows the main menu background. When the application starts, it spawns copies of the listed
 * layout objects and activates the extra scene objects. Before a game level loads, it destroys the
 * copies and deactivates those objects. Both reactions are subscribed only while the controller is
 * enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuBackgroundController : ControllerBase
{
    [SerializeField] private List<PhysicObject> _layoutsList = new List<PhysicObject>();
    [SerializeField] private List<GameObject> _otherObjectsList = new List<GameObject>();

    private List<PhysicObject> _physicObjectsList = new List<PhysicObject>();
    private List<GameObject> _objectsList = new List<GameObject>();

    //singletone
    public static MenuBackgroundController Instance { get; protected set; }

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
        ApplicationController.OnApplicationStarted += SpawnObjects;
        GameControllerBase.OnPrepareToLoadGameLevel += DestroyObjects;
        base.EnableController();
    }

    public override void DisableController()
    {
        ApplicationController.OnApplicationStarted -= SpawnObjects;
        GameControllerBase.OnPrepareToLoadGameLevel -= DestroyObjects;
        base.DisableController();
    }

    /// <summary>
    /// Clearing first keeps repeated starts from stacking copies. Each layout is active only while
    /// it is being spawned without a skin, and is then hidden again.
    /// </summary>
    private void SpawnObjects()
    {
        DestroyObjects();
        foreach(var layout in _layoutsList)
        {
            layout.gameObject.SetActive(true);
            PhysicObject spawned = Spawner.SpawnPhysicObject(layout, (Skin)null);
            _physicObjectsList.Add(spawned);
            layout.gameObject.SetActive(false);
        }

        foreach(var obj in _otherObjectsList)
        {
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// The spawned copies are destroyed and the lists are replaced with empty ones, so a second
    /// call does nothing more. The extra objects are only deactivated, so they can be shown again.
    /// </summary>
    private void DestroyObjects()
    {
        foreach (var spawned in _physicObjectsList)
        {
            Destroy(spawned.gameObject);
        }

        foreach (var obj in _otherObjectsList)
        {
            obj.SetActive(false);
        }

        _objectsList = new List<GameObject>();
        _physicObjectsList = new List<PhysicObject>();

    }
}
