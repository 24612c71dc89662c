/*
 * Predicts a physics object's path by stepping its real body through forces at PhysicsController's
 * gravity interval and recording each position. GetOptimalImpulseToLaunchOnOrbit builds on this,
 * trying impulses from min to max until the predicted end point lies about as far from a centre as
 * the start point. Because the object itself is moved during prediction, its force is stopped and
 * its position restored before returning.
 */
using UnityEngine;

public class MovePrediction : ControllerBase
{
    #region Constants
    public const float minTime = 0.3f;
    public const float incorrectImpulse = -1f;
    #endregion

    #region PublicSection
    #region Constructors
    public MovePrediction()
    {
    }
    #endregion

    #region AccessMethods
    public static MovePrediction Instance { get; protected set; }

    /// <summary>
    /// Time is raised to at least minTime and at least one interval, and the point count is time
    /// divided by the interval. For example, 1.5 with an interval of 0.1 gives 15 points, with
    /// point 0 being the current position.
    /// </summary>
    public Vector3[] GetPredictionForcePoints(PhysicObject obj, Vector3 startForce, float time = 1.5f)
    {
        if (time < minTime) time = minTime;

        float freq = PhysicsController.updateGravityFrequency;

        if (time < freq) time = freq;

        int pointsCount = (int)(time / PhysicsController.updateGravityFrequency);

        Vector3[] points = new Vector3[pointsCount];

        points[0] = obj.transform.position;

        for (int i = 1; i < points.Length; i++)
        {
            // Going through Vector2 drops z, so every simulated step runs in the z = 0 plane.
            Vector2 currentPos = points[i - 1];
            obj.transform.position = currentPos;

            // The launch force is added once on the first step; the total field force is scaled by
            // the interval and added on every step.
            if (i == 1) obj.Body.AddForce(startForce);
            obj.Body.AddForce(PhysicsController.Instance.GetTotalForce(obj.Body) * freq);

            points[i] = (Vector2)obj.Body.NextForcePosition;
        }

        // Undoes the simulation so the object ends where it started.
        obj.Body.StopForce();
        obj.transform.position = points[0];

        return points;
    }

    public float GetOptimalImpulseToLaunchOnOrbit(PhysicObject obj, Vector3 centr, float minForce, float maxForce, Vector3 direction,
                                                    float frequency = 0.5f, float offsetFactor = 0.05f, float time = 1.5f)
    {
        // A negative minimum is clamped to 0, and a maximum below the minimum collapses the search
        // to that single force.
        if (minForce < 0) minForce = 0;
        if (maxForce < minForce) maxForce = minForce;

        for (float force = minForce; force <= maxForce; force += frequency)
        {
            Vector3 startForce = force * direction;

            Vector3[] points = GetPredictionForcePoints(obj, startForce, time);
            Vector3 firstPoint = points[0];
            Vector3 lastPoint = points[points.Length - 1];

            float firstDis = (firstPoint - centr).magnitude;
            float lastDis = (lastPoint - centr).magnitude;

            float bigDis = firstDis > lastDis ? firstDis : lastDis;

            // Accepts a force when the relative difference of the two distances is within
            // offsetFactor. For example, 10 and 10.4 give 0.4 / 10.4 ≈ 0.038, which is ≤ 0.05.
            float offset = Mathf.Abs(firstDis - lastDis);

            if (offset / bigDis <= offsetFactor) return force;
        }

        // Returned as -1 when no tried force passes.
        return incorrectImpulse;
    }
    #endregion
    #endregion

    #region UnityMethods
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
    #endregion
}
