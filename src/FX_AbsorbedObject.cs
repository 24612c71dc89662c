/*
 * Once MoveTo is called, eases this object toward the given object every frame until that object
 * is destroyed; any later MoveTo call is ignored.
 */
using System.Collections;
using UnityEngine;

public class FX_AbsorbedObject : MonoBehaviour
{
    private bool moved;
    [SerializeField] private float lerpSpeed = 5f;

    public void MoveTo(GameObject obj)
    {
        if (moved) return;
        moved = true;
        StartCoroutine(MoveCoroutine(obj));
    }


    private IEnumerator MoveCoroutine(GameObject obj)
    {
        while (obj != null)
        {
            // Each frame closes Time.deltaTime * lerpSpeed of the gap, about 8% at 60 fps with the
            // default of 5.
            transform.position = Vector3.Lerp(transform.position, obj.transform.position, Time.deltaTime * lerpSpeed);
            yield return null;
        }
        yield return null;
    }
}
