/*
 * Carries one split's data in readonly fields that the constructor sets once: the main body, a
 * point, the piece bodies, a mass and a force.
 */
using UnityEngine;

public class SplitData
{
    public readonly PhysicBody main;
    public readonly Vector3 point;
    public readonly PhysicBody[] pieces;
    public readonly float mass;
    public readonly float force;

    public SplitData(PhysicBody main, Vector3 point, PhysicBody[] pieces, float mass, float force)
    {
        this.main = main;
        this.point = point;
        this.pieces = pieces;
        this.mass = mass;
        this.force = force;
    }
}
