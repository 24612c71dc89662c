/*
 * On a fixed interval, each constellation link reported by ConstellationDrawer is turned into a
 * ray between its two endpoints. Any object of a destroy type that the ray crosses is killed,
 * unless it is a layout object or friendly to the connector's team. UpdateMe drives the countdown,
 * CheckObjectsDetection fetches the current links, and CheckUnitHit does the raycast and kills.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConstellationHitController : ControllerBase
{
    static public ConstellationHitController Instance { get; protected set; }

    /// <summary>
    /// Seconds between link checks.
    /// </summary>
    [SerializeField]
    private float _checkFrequency = 0.1f;
    [SerializeField]
    private PlayObjectType[] _objectsToDetect;
    [SerializeField]
    private PlayObjectType[] _objectsToDestroy;
    /// <summary>
    /// Overwritten with the drawer's dictionary on every check.
    /// </summary>
    private Dictionary<int, ConstellationUnitData> _unitData=new Dictionary<int, ConstellationUnitData> ();

    public bool IsObjectToDestroy(PlayObjectType type)
    {
        // Linear scan over the configured types, suited to short lists.
        for (int i = 0; i < _objectsToDestroy.Length; i++)
        {
            if (_objectsToDestroy[i] == type){
                return true;
            }
        }
        return false;
    }

    protected override void Awake ()
    {
        base.Awake ();

        Instance = this;
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy ();
        if (Instance == this) {
            Instance = null;
        }
    }

    protected override void ConnectToEvents ()
    {
        base.ConnectToEvents ();
    }

    protected override void DisconnectFromEvents ()
    {
        base.DisconnectFromEvents ();
    }

    /// <summary>
    /// Starts at 0, so the first update after enabling checks at once.
    /// </summary>
    float checkTimeLeft;
    private void CheckObjectsDetection()
    {
        ConstellationDrawer constellation = ConstellationDrawer.Instance;
        _unitData = constellation.GetUnitsData();

        foreach (KeyValuePair<int, ConstellationUnitData> item in _unitData)
        {
            CheckUnitHit(item.Value);
        }
    }

    private void CheckUnitHit(ConstellationUnitData unitData)
    {
        // Links still missing either endpoint are skipped.
        if (unitData.connector == null || unitData.objectToConnect==null){
            return;
        }

        PlayObject connector = unitData.connector;
        PlayObject linkedObject=unitData.objectToConnect;
        float distance = (connector.transform.position - linkedObject.transform.position).magnitude;
        Vector3 dir = (linkedObject.transform.position-connector.transform.position).normalized;
        // The ray length equals the endpoint distance, so only colliders between the two ends are
        // hit. RaycastAll returns every collider along the ray, not just the nearest one.
        RaycastHit [] hits = Physics.RaycastAll(connector.transform.position, dir, distance);
        for (int i = 0; i < hits.Length; i++)
        {
            Collider collider = hits[i].collider;
            PhysicObject obj = collider.gameObject.GetComponent<PhysicObject>();
            // Objects without a PhysicObject, layout objects, types not in the destroy list and
            // the connector's friends are all left alone.
            if (obj == null || obj.IsLayout || !IsObjectToDestroy(obj.Type) || obj.team.IsFriend(connector.team)){
                continue;
            }

            obj.Kill(null, ObjectKillType.Destroy, true);
        }
    }

    public override void UpdateMe ()
    {
        base.UpdateMe ();

        if (!IsEnabled){
            return;
        }

        // With the default 0.1, a check runs at the first update where at least 0.1 s has passed
        // since the last one, then the countdown restarts.
        if (checkTimeLeft <= 0)
        {
            checkTimeLeft = _checkFrequency;
            CheckObjectsDetection();
        }
        checkTimeLeft -= Time.deltaTime;
    }
}
