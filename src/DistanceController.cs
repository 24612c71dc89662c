/*
 * While enabled, listens for bodies leaving the physics space limit and destroys any that are more
 * than 1.5 times the current map's size from the map centre. It also holds helpers that damp a
 * body's acting force and pull it back toward the space centre.
 */
using UnityEngine;

public class DistanceController : ControllerBase
{
    static public DistanceController Instance { get; protected set; }

    public float returnSpeed=0.5f;
    public float decreasePercentMax=50;
    public float decreaseFreePrecentMax=10;
    public float minForceFactorToStop=1;

    protected override void Awake ()
    {
        base.Awake ();

        Instance = this;
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy ();
        Instance = null;
    }

    public override void EnableController ()
    {
        PhysicsController.OnSpaceLimitExcess += UpdateSpaceLimit;

        base.EnableController ();
    }

    public override void DisableController ()
    {
        PhysicsController.OnSpaceLimitExcess -= UpdateSpaceLimit;

        base.DisableController ();
    }

    private void UpdateSpaceLimit (PhysicBody body)
    {
        Map map=MapController.Instance.GetCurrentMap ();
        if (map == null)
            return;

        float distance = (body.ThisTransform.position - map.Centr).magnitude;
        // With a map size of 100, a body is destroyed beyond 150 units from the centre.
        if (distance > map.Size*1.5f)
        {
            body.Obj.Destroy ();
        }
    }

    private void UpdateBodyForce(PhysicBody body)
    {
        Vector3 direction = (PhysicsController.Instance.spaceCentr - body.transform.position).normalized;
        // A mass of 16 gives a factor of 5, so 5% of the acting force is removed, capped at 50%. A
        // pull of returnSpeed toward the space centre is added.
        float factor=1 + Mathf.Sqrt(body.Mass);
        if(factor > decreasePercentMax){
            factor = decreasePercentMax;
        }
        body.AddForce(-body.ActingForce / 100 * factor + (Vector2)direction * returnSpeed);
    }

    private void UpdateFreeBodyForce(PhysicBody body)
    {
        // A moving body loses 10% of its acting force per call and is stopped once its force
        // factor drops below the threshold.
        if (!body.IsStay)
        {
            body.AddForce(-body.ActingForce / 100 * decreaseFreePrecentMax);
        }
        if(body.ActingForceFactor < minForceFactorToStop)
        {
            body.StopForce();
        }
    }
}
