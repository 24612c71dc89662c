/*
 * Sizes a map background from one value: UpdateSize scales the grid object uniformly, sets its
 * texture tiling in proportion, and scales the star particle shape. With the default factors a
 * size of 40 gives 10 tiles and a star field of 200 by 200 by 100.
 */
using UnityEngine;

public class MapBackground : OverridableMonoBehaviour
{
    [SerializeField]
    GameObject obj;

    [SerializeField]
    ParticleSystem starsFX;

    [SerializeField]
    float gridTilingFactor = 0.25f;

    [SerializeField]
    float starFieldSizeFactor = 5;

    [SerializeField]
    float heightFactor = 0.2f;

    public float Size
    {
        get;
        protected set;
    }

    protected void UpdateGridScale()
    {
        if (obj == null)
        {
            return;
        }

        float s = Size * gridTilingFactor;
        // Renderer.material gives this renderer its own material instance, so the tiling change
        // does not alter the shared asset.
        obj.GetComponent<Renderer>().material.mainTextureScale = new Vector2(s, s);
    }

    protected void UpdateStarFieldSize()
    {
        if (starsFX == null)
        {
            return;
        }

        float s = Size * starFieldSizeFactor;
        var shape = starsFX.shape;

        // Only x and y follow the size; the depth of the star field is fixed at 100.
        shape.scale = new Vector3(s, s, 100);
    }

    public void UpdateSize(float newSize)
    {
        Size = newSize;
        if (obj != null)
        {
            obj.transform.localScale = new Vector3(Size, Size, Size);
            UpdateGridScale();
        }

        // Runs even without a grid object, so the star field still resizes.
        UpdateStarFieldSize();
    }

    public void EnableStars(bool enable)
    {
        if(starsFX == null)
        {
            return;
        }

        starsFX.gameObject.SetActive(enable);
    }
}
