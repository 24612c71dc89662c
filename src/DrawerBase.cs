/*
 * Base for the line-drawing controllers, holding their shared inspector settings.
 * CreateNewRenderer makes a new GameObject with a shadowless LineRenderer that uses the material,
 * colours and start width; subclasses apply layer, orderInLayer and thetaScale where they need
 * them.
 */
using UnityEngine;

public class DrawerBase : ControllerBase
{
    public float width = 0.2f;
    public int layer=11;
    public Material material;
    public Color colorStart;
    public Color colorEnd;
    public float thetaScale = 0.1f;
    public int orderInLayer;



    protected virtual LineRenderer CreateNewRenderer()
    {
        GameObject go = new GameObject();

        LineRenderer rend = go.AddComponent<LineRenderer>();
        rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        rend.receiveShadows = false;
        rend.material = material;
        rend.startColor = colorStart;
        rend.endColor = colorEnd;
        rend.startWidth = width;
        return rend;
    }
}
