/*
 * Spins its transform around a local axis on each UpdateMe while isRotate is set.
 */
using UnityEngine;

public class RotateAround : OverridableMonoBehaviour
{
    public float speed;
    public bool isRotate = false;
    public Vector3 axis = Vector3.forward;
    public bool rotateOnStart = true;

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    void Start()
    {
        if (rotateOnStart)
            isRotate = true;
    }

    public override void UpdateMe()
    {
        base.UpdateMe();

        if (!isRotate)
            return;

        // The angle is in degrees scaled by frame time, so speed 90 gives a quarter turn per
        // second.
        transform.Rotate(axis, speed * Time.deltaTime);
    }
}
