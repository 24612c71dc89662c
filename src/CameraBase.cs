/*
 * Empty OverridableMonoBehaviour subclass; its constructor adds no behaviour of its own.
 */
using UnityEngine;

public class CameraBase : OverridableMonoBehaviour {
    public CameraBase()
    {
    }
}
