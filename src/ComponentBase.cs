/*
 * Base for components on a PlayObject; Obj finds the sibling PlayObject once and caches it, and
 * RequireComponent keeps one attached.
 */
using UnityEngine;

[RequireComponent(typeof(PlayObject))]
public class ComponentBase : OverridableMonoBehaviour
{
    protected PlayObject _obj;

    public virtual PlayObject Obj
    {
        get
        {
            if (_obj == null)
                _obj = GetComponent<PlayObject>();

            return _obj;
        }
    }
}
