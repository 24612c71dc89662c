/*
 * Draws the aiming path as one LineRenderer. The renderer is created on the first Draw and
 * destroyed by Clear, which also runs when ObjectTouchHandler cancels aiming.
 */
using UnityEngine;



public class MoveDrawer : DrawerBase
{
    LineRenderer _rend;
    [SerializeField]
    float _lineMaxLength = 150;

    public static MoveDrawer Instance
    {
        get;
        protected set;
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    void Start()
    {
        ObjectTouchHandler.Instance.OnCancelAiming += Clear;
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    public void Draw(Vector3 startPosition, Vector3[] points)
    {
        // This also recreates the renderer after Clear, because a destroyed object compares equal
        // to null.
        if (_rend == null || _rend.gameObject == null)
        {
            var rend = CreateNewRenderer();
            rend.gameObject.name = "_moveRenderer";
            rend.gameObject.transform.position = startPosition;
            _rend = rend;
        }

        Redraw(startPosition, points);

    }

    void Redraw(Vector3 startPosition, Vector3[] points)
    {
        if (_rend == null || _rend.gameObject == null)
            return;



        //LIMIT CONTROL
        int newcount = 0;

        // Counts the points within _lineMaxLength of the first point, up to the first one beyond
        // it; those first newcount entries are drawn.
        for (int i = 0; i < points.Length; i++)
        {
            if ((points[i] - points[0]).magnitude <= _lineMaxLength)
                newcount++;
            else
                break;
        }
        // Distances are measured in a straight line from points[0], not along the path. With a
        // limit of 150 and distances 0, 60, 140, 170, 100, three points are drawn and the later
        // 100 is dropped.
        _rend.positionCount = newcount;

        _rend.SetPosition(0, startPosition);
        for (int i = 0; i < newcount; i++)
        {
            _rend.SetPosition(i, points[i]);
        }

    }
    public void Clear()
    {
        if (_rend != null && _rend.gameObject != null)
        {
            Destroy(_rend.gameObject);
        }
    }
}
