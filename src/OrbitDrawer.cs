/*
 * Draws each orbit as a circle around its dominant object, with one LineRenderer per orbit kept in
 * _renderers under the orbit's ID. Draw creates the renderer on first use and redraws it
 * afterwards. Clear, which OrbitController.OnRemoveOrbit also calls, destroys the renderer and
 * drops its entry.
 */
using System.Collections.Generic;

using UnityEngine;


public class OrbitDrawer : DrawerBase
{
    Dictionary<long, LineRenderer> _renderers = new Dictionary<long, LineRenderer>();


  

    public int GetVertexCount()
    {
        return Mathf.CeilToInt((2 * Mathf.PI) / thetaScale);
    }

    public static OrbitDrawer Instance
    {
        get;
        protected set;
    }

    public LineRenderer GetRenderer(Orbit orbit)
    {
        long id = orbit.GetID();
        return _renderers.ContainsKey(id) ? _renderers[id] : null;
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        OrbitController.OnRemoveOrbit += Clear;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
        OrbitController.OnRemoveOrbit -= Clear;
    }

    public void Draw(Orbit orbit)
    {
        long id = orbit.GetID();
        if (_renderers.ContainsKey(id))
        {
            var rend = _renderers[id];
            ReDraw(orbit, rend);
        }
        else
        {
            var rend = CreateNewRenderer();
            rend.gameObject.layer = layer;
            rend.gameObject.name = "_orbitRenderer";
            rend.gameObject.transform.position = orbit.GetDominant().transform.position;
            _renderers.Add(id, rend);
            ReDraw(orbit, rend);
        }
    }

    public void Clear(Orbit orbit)
    {
        long id = orbit.GetID();
        if (!_renderers.ContainsKey(id))
            return;

        // The entry is removed even when its renderer is already gone, so a later Draw for that
        // orbit creates a new one.
        if (_renderers[id] != null)
            Destroy(_renderers[id].gameObject);

        _renderers.Remove(id);
    }


    /// <summary>
    /// Centres the renderer on the dominant object and writes points at GetRadius every thetaScale
    /// radians, into the position count that CreateNewRenderer set.
    /// </summary>
    public virtual void ReDraw(Orbit orbit, LineRenderer rend)
    {
        if (rend == null || rend.gameObject == null)
            return;
        rend.gameObject.transform.position = orbit.GetDominant().transform.position;



        int count = 0;
        rend.SetPosition(count, rend.gameObject.transform.position);


        for (float theta = 0f; theta <= 2 * Mathf.PI; theta += thetaScale)
        {
            float x = orbit.GetRadius() * Mathf.Cos(theta);
            float y = orbit.GetRadius() * Mathf.Sin(theta);
            x += rend.gameObject.transform.position.x;
            y += rend.gameObject.transform.position.y;
            Vector3 pos = new Vector3(x, y, 0);
            rend.SetPosition(count, pos);
            count++;
        }
    }
    /// <summary>
    /// Sizes the renderer for one full circle: a thetaScale of 0.1 gives 63 positions.
    /// </summary>
    protected override LineRenderer CreateNewRenderer()
    {
        LineRenderer rend = base.CreateNewRenderer();
        rend.positionCount = GetVertexCount();
        return rend;
    }
}
