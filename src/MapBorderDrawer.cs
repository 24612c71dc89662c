/*
 * Draws a ring around the current map while the local player has an object selected to launch. It
 * listens to Player.OnUpdateSelectableObject, draws or redraws a single LineRenderer while a
 * selection exists, and destroys it otherwise. ReDraw rebuilds the ring around the map centre each
 * time.
 */
using UnityEngine;

public class MapBorderDrawer : DrawerBase
{


    LineRenderer _lineRenderer;

    public static MapBorderDrawer Instance
    {
        get;
        protected set;
    }

    /// <summary>
    /// Number of ring vertices, ceil(2π / thetaScale): a thetaScale of 0.1 gives ceil(62.83) = 63,
    /// one for each angle 0, 0.1, … 6.2 in exact steps.
    /// </summary>
    public int GetVertexCount()
    {
        return Mathf.CeilToInt((2 * Mathf.PI) / thetaScale);
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;

        Player.OnUpdateSelectableObject += UpdateSelectedObjectEvent;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;

        Player.OnUpdateSelectableObject -= UpdateSelectedObjectEvent;
    }

    protected override LineRenderer CreateNewRenderer()
    {
        LineRenderer rend = base.CreateNewRenderer();
        return rend;
    }

    void UpdateSelectedObjectEvent(Player player)
    {
        if (player==null ||  player != PlayerController.Instance.GetLocalPlayer() )
            return;
        bool enable = player.SelectedObjectToLaunch != null;

        if (enable)
        {
            Draw();
        }
        else
        {
            Clear();
        }
    }

    public void Draw()
    {
        var map = MapController.Instance.GetCurrentMap();
        if (map == null)
            return;

        // Width becomes 1.2 times the map size. It reaches the line only through
        // CreateNewRenderer, so it takes effect when the renderer is created.
        width = map.Size * 1.2f;

        if (_lineRenderer != null)
        {
            ReDraw();
        }
        else
        {
            var rend = CreateNewRenderer();
            rend.gameObject.name = "_mapBorderRenderer";
            rend.gameObject.transform.position = map.Centr;
            rend.gameObject.layer = layer;
            rend.sortingOrder = orderInLayer;
            _lineRenderer = rend;
            ReDraw();
        }

    }

    public void Clear()
    {
        if (_lineRenderer == null)
            return;

        // Once destroyed, the renderer compares equal to null, so the next Draw creates a new one.
        Destroy(_lineRenderer.gameObject);
    }
    public void ReDraw()
    {
        var map = MapController.Instance.GetCurrentMap();
        if (_lineRenderer == null || map==null)
            return;

        _lineRenderer.positionCount = GetVertexCount();
        _lineRenderer.gameObject.transform.position = map.Centr;
        _lineRenderer.UpdateGIMaterials();

        int count = 0;
        _lineRenderer.SetPosition(count, _lineRenderer.gameObject.transform.position);
        for (float theta = 0f; theta <= 2 * Mathf.PI; theta += thetaScale)
        {
            // The path sits half a width outside the radius, so a stroke of that width centred on
            // it has its inner edge on the map radius.
            float x = (map.Radius+width/2) * Mathf.Cos(theta);
            float y = (map.Radius + width / 2) * Mathf.Sin(theta);
            x += _lineRenderer.gameObject.transform.position.x;
            y += _lineRenderer.gameObject.transform.position.y;
            Vector3 pos = new Vector3(x, y, 0);
            _lineRenderer.SetPosition(count, pos);
            count++;
        }
    }
}
