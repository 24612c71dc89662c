/*
 * Immutable record of one collision: the contact point and arrays about the bodies involved. The
 * arrays are stored as given, not copied, so readonly fixes only the references while their
 * elements can still change.
 */
using UnityEngine;

public class CollisionData
{
    public readonly PhysicBody[] body;
    public readonly Vector3 point;
    public readonly float[] impulseToBody;
    public readonly float[] bodyActualVelocity;
    public readonly Vector3[] impulseDirectionToBody;

    public CollisionData(PhysicBody[] body, Vector3 point, float[] impulseToBody, float[] bodyActualVelocity, Vector3[] impulseDirectionToBody)
    {
        this.body = body;
        this.point = point;
        this.impulseToBody = impulseToBody;
        this.bodyActualVelocity = bodyActualVelocity;
        this.impulseDirectionToBody = impulseDirectionToBody;
    }
}
