/*
 * Each UpdateMe call first picks the local player's giant nearest the camera centre, then searches
 * every enemy player for the object nearest that giant. Both picks are kept in fields that the
 * getters return between updates. The event fires only when the enemy pick changes to a new
 * non-null object.
 */
using System;
using UnityEngine;

/// <summary>
/// Picks the objects the local player acts with: its own star giant nearest the centre of the view,
/// and the enemy object nearest to that giant.
/// </summary>
public class ObjectsDetectorBase : ControllerBase
{
    public static event Action<PhysicObject> OnSelectedNewEnemyObject;

    public static ObjectsDetectorBase Instance { get; protected set; }

    private PhysicObject _ownSelected;
    private PhysicObject _enemySelected;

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

    public PhysicObject GetOwnSelectedObject()
    {
        return _ownSelected;
    }

    public PhysicObject GetEnemySelectedObject()
    {
        return _enemySelected;
    }

    public override void UpdateMe()
    {
        // When disabled or without a player controller, both selections keep their previous
        // values.
        if (!IsEnabled || PlayerController.Instance == null)
            return;
        Player local = PlayerController.Instance.GetLocalPlayer();
        if (local == null)
            return;
        Vector3 centr = CameraController.Instance != null ? CameraController.Instance.GetCameraWorldCentr() : Vector3.zero;
        _ownSelected = Nearest(local.GetObjectsList(PlayObjectType.StarGiant).ToArray(), centr);
        // With no own giant, the enemy selection is left unchanged.
        if (_ownSelected == null)
            return;
        PhysicObject enemy = null;
        foreach (Player enemyPlayer in PlayerController.Instance.GetEnemiesList(local))
        {
            PhysicObject candidate = Nearest(enemyPlayer.GetObjectsList().ToArray(), _ownSelected.transform.position);
            // Each enemy player's nearest object competes, e.g. candidates at 3 and 5 units give
            // the one at 3.
            if (candidate != null && (enemy == null || Distance(candidate, _ownSelected.transform.position) < Distance(enemy, _ownSelected.transform.position)))
                enemy = candidate;
        }
        // A change to null is stored without raising the event.
        if (enemy != _enemySelected)
        {
            _enemySelected = enemy;
            if (enemy != null)
                OnSelectedNewEnemyObject?.Invoke(enemy);
        }
    }

    private static float Distance(PhysicObject obj, Vector3 point)
    {
        // Only x and y count, so (3,4,9) to the origin is 5.
        return ((Vector2)(obj.transform.position - point)).magnitude;
    }

    private static PhysicObject Nearest(PhysicObject[] objects, Vector3 point)
    {
        PhysicObject nearest = null;
        foreach (PhysicObject obj in objects)
        {
            // Null entries are skipped, ties keep the earlier object, and an empty array gives
            // null.
            if (obj != null && (nearest == null || Distance(obj, point) < Distance(nearest, point)))
                nearest = obj;
        }
        return nearest;
    }
}
