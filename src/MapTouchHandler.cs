/*
 * Moves and zooms the main camera over the current map from drag, pinch, scroll and double-tap
 * input that the base TouchHandler dispatches. Zoom is kept as a positive distance in _zoomEnd,
 * the negated camera z. Each zoom handler clamps it between zoomMax below and ZoomMin above, then
 * either writes it to the camera at once or, with smoothZoom, leaves it for UpdateMe to ease
 * toward. Panning either moves the camera directly or, with smoothMove, adds to _moveSmoothEnd,
 * which UpdateMe applies and decays each frame. Either way UpdateMoveLimit then clamps the camera
 * to a box around the map centre, and every input handler and UpdateMe return early while
 * ObjectTouchHandler is aiming.
 */
using System;
using UnityEngine;

public class MapTouchHandler : TouchHandler
{
    public float moveSpeed;
    public float mouseZoomSpeed;
    public float rotateSpeed;
    public float zoomMax;
    public bool smoothMove;
    public bool smoothRotate;
    public bool smoothZoom;
    public float touchMoveSpeed = 1f;
    public float touchZoomSpeed = 1f;
    public float moveSmoothSpeed = 4f;
    public float zoomSmoothSpeed = 4f;
    public float rotateSmoothSpeed = 4f;
    [SerializeField]
    private float _moveSmoothReturn = 4f;
    /// <summary>
    /// Half-width and half-height of the pan box used by UpdateMoveLimit, as fractions of the map
    /// Size.
    /// </summary>
    public float moveLimitFactorX = 0.75f;
    public float moveLimitFactorY = 0.6f;
    [SerializeField]
    private Vector3 _moveSmoothEnd;
    /// <summary>
    /// Multiplied by the map Size to give ZoomMin; it is static, so one value is shared by every
    /// instance.
    /// </summary>
    public static float zoomLimitFactor = 0.58f;
    /// <summary>
    /// Target camera distance from the map plane, the negation of the camera z, which zoom handlers
    /// set and smooth zoom eases toward.
    /// </summary>
    private float _zoomEnd;
    private float _rotateSmoothEnd;

    public MapTouchHandler()
    {
    }

    public static MapTouchHandler Instance { get; protected set; }

    /// <summary>
    /// Upper bound on _zoomEnd in the zoom handlers, with zoomMax as the lower one; a map Size of
    /// 100 with the default factor gives 58, and with no controller or map it is 0.
    /// </summary>
    public float ZoomMin
    {
        get
        {
            if ((MapController.Instance == null) || (MapController.Instance.GetCurrentMap() == null))
            {
                return 0f;
            }
            return MapController.Instance.GetCurrentMap().Size * zoomLimitFactor;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    public override void EnableController()
    {
        // These subscriptions are removed in DisableController, so enable and disable must be
        // paired or handlers are added twice.
        TouchController.OnNewControlTypeChanged += ResetActionValues;
        LevelController.OnNewGameLevelStarted += ReturnToCentr;
        _moveSmoothEnd = Vector2.zero;
        if (MainCam != null)
        {
            // Syncing the target to the current camera distance keeps smooth zoom from easing
            // toward an old value.
            _zoomEnd = -MainCam.transform.position.z;
        }
        // Claims input for the map; ObjectTouchHandler only reacts while the type is Object.
        TouchController.ControlType = TouchControlType.Map;
        base.EnableController();
    }

    public override void DisableController()
    {
        TouchController.OnNewControlTypeChanged -= ResetActionValues;
        LevelController.OnNewGameLevelStarted -= ReturnToCentr;
        base.DisableController();
    }

    protected override void ResetActionValues()
    {
        base.ResetActionValues();
        // Drops any pending smooth pan, so a control type change stops the camera from coasting.
        _moveSmoothEnd = Vector2.zero;
        if (MainCam != null)
        {
            _zoomEnd = -MainCam.transform.position.z;
        }
    }

    public void ReturnToCentr()
    {
        // The camera keeps its z, its zoom distance from the map plane.
        MainCam.transform.position = new Vector3(GetCameraCentr().x, GetCameraCentr().y, MainCam.transform.position.z);
        _moveSmoothEnd = Vector2.zero;
    }

    public Vector3 GetCameraCentr()
    {
        // Falls back to the world origin when no map is loaded.
        if (MapController.Instance.GetCurrentMap() == null)
        {
            return Vector3.zero;
        }
        return MapController.Instance.GetCurrentMap().Centr;
    }

    /// <summary>
    /// Clamps only x and y to the map centre plus or minus factor times Size, keeping z; with Size
    /// 100, centre (0,0) and the default factors the box is x in [-75, 75] and y in [-60, 60].
    /// </summary>
    public virtual void UpdateMoveLimit()
    {
        Vector3 position = MainCam.transform.position;

        float x = position.x;
        float y = position.y;
        float z = position.z;
        float minX = (-moveLimitFactorX * MapController.Instance.GetCurrentMap().Size) + GetCameraCentr().x;
        float minY = (-moveLimitFactorY * MapController.Instance.GetCurrentMap().Size) + GetCameraCentr().y;
        float maxX = (moveLimitFactorX * MapController.Instance.GetCurrentMap().Size) + GetCameraCentr().x;
        float maxY = (moveLimitFactorY * MapController.Instance.GetCurrentMap().Size) + GetCameraCentr().y;
        if (position.x > maxX)
        {
            x = maxX;
        }
        else
        {
            if (position.x < minX)
            {
                x = minX;
            }
        }
        if (position.y > maxY)
        {
            y = maxY;
        }
        else
        {
            if (position.y < minY)
            {
                y = minY;
            }
        }
        MainCam.transform.position = new Vector3(x, y, z);
    }

    protected override void OnMove(Touch touch)
    {
        base.OnMove(touch);
        if (ObjectTouchHandler.Instance.IsAiming)
        {
            return;
        }
        if (smoothMove)
        {
            // Subtracting the drag makes the map follow the finger, and the square root of the
            // zoom distance makes panning faster when zoomed out: at distance 100 a drag moves
            // twice as far as at 25.
            _moveSmoothEnd -= (Vector3)touch.deltaPosition * this.touchMoveSpeed * Time.deltaTime * Mathf.Sqrt(this._zoomEnd);
        }
        else
        {
            MainCam.transform.position -= (Vector3)touch.deltaPosition * this.touchMoveSpeed * Time.deltaTime * Mathf.Sqrt(this._zoomEnd);
            // Called after every direct move so the camera stays inside the pan box.
            this.UpdateMoveLimit();
        }
    }

    protected override void OnPinch(Touch[] touches, float deltaDistance)
    {
        base.OnPinch(touches, deltaDistance);
        if (ObjectTouchHandler.Instance.IsAiming)
        {
            return;
        }
        // Spreading the fingers gives a positive delta and so a smaller distance, moving the
        // camera closer.
        float zoomDelta = -deltaDistance * this.touchZoomSpeed;
        Vector3 position = MainCam.transform.position;
        // The target restarts from the camera's actual distance, not the previous target, so
        // during smooth zoom each step builds on where the camera is now.
        this._zoomEnd = -position.z;
        this._zoomEnd += zoomDelta;
        // ZoomMin is the largest allowed distance and zoomMax the smallest.
        if (this._zoomEnd > this.ZoomMin)
        {
            this._zoomEnd = this.ZoomMin;
        }
        else if (this._zoomEnd < this.zoomMax)
        {
            this._zoomEnd = this.zoomMax;
        }
        if (!this.smoothZoom)
        {
            MainCam.transform.position = new Vector3(position.x, position.y, -this._zoomEnd);
        }
    }

    protected override void OnDoubleClick(Touch touch)
    {
        base.OnDoubleClick(touch);
        // Calls the empty base mouse hook, not this class's own OnMouseDoubleClick override.
        base.OnMouseDoubleClick();
        if (ObjectTouchHandler.Instance.IsAiming)
        {
            return;
        }
        Vector3 position = MainCam.transform.position;
        // Toggles between the two bounds: a target in the nearer half of the range jumps to
        // ZoomMin, otherwise to zoomMax; with zoomMax 10 and ZoomMin 58 the half range is 24, so
        // 20 (offset 10) goes to 58 and 50 (offset 40) goes to 10.
        this._zoomEnd = (((this.ZoomMin - this.zoomMax) / 2f) > (_zoomEnd - this.zoomMax)) ? this.ZoomMin : this.zoomMax;
        if (!this.smoothZoom)
        {
            MainCam.transform.position = new Vector3(position.x, position.y, -this._zoomEnd);
        }
    }

    protected override void OnMouseMove(Vector2 deltaPos)
    {
        if (ObjectTouchHandler.Instance.IsAiming)
        {
            return;
        }
        if (this.smoothMove)
        {
            // Same scaling as the touch path, using moveSpeed instead of touchMoveSpeed.
            _moveSmoothEnd -= (Vector3)deltaPos * this.moveSpeed * Time.deltaTime * Mathf.Sqrt(this._zoomEnd);
        }
        else
        {
            MainCam.transform.position -= (Vector3)deltaPos * this.moveSpeed * Time.deltaTime * Mathf.Sqrt(this._zoomEnd);
            this.UpdateMoveLimit();
        }
    }

    protected override void OnMouseScroll()
    {
        if (ObjectTouchHandler.Instance.IsAiming)
        {
            return;
        }
        // Scrolling up gives a positive y, which shortens the distance and zooms in.
        float zoomDelta = -Input.mouseScrollDelta.y * this.mouseZoomSpeed;
        Vector3 position = MainCam.transform.position;
        this._zoomEnd = -position.z;
        this._zoomEnd += zoomDelta;
        if (this._zoomEnd > this.ZoomMin)
        {
            this._zoomEnd = this.ZoomMin;
        }
        else if (this._zoomEnd < this.zoomMax)
        {
            this._zoomEnd = this.zoomMax;
        }
        if (!this.smoothZoom)
        {
            MainCam.transform.position = new Vector3(position.x, position.y, -this._zoomEnd);
        }
    }

    protected override void OnMouseDoubleClick()
    {
        base.OnMouseDoubleClick();
        if (ObjectTouchHandler.Instance.IsAiming)
        {
            return;
        }
        Vector3 position = MainCam.transform.position;
        // Same toggle as OnDoubleClick.
        this._zoomEnd = (((this.ZoomMin - this.zoomMax) / 2f) > (_zoomEnd - this.zoomMax)) ? this.ZoomMin : this.zoomMax;
        if (!this.smoothZoom)
        {
            MainCam.transform.position = new Vector3(position.x, position.y, -this._zoomEnd);
        }
    }

    public override void UpdateMe()
    {
        // No input is read and no smoothing applied unless the game is started and no object is
        // being aimed.
        if (GameControllerBase.State != GameState.Started) return;

        if (ObjectTouchHandler.Instance.IsAiming)
        {
            return;
        }
        // base.UpdateMe reads input and calls the handlers above, so any target they set is
        // applied below in the same frame.
        base.UpdateMe();
        if (this.smoothMove)
        {
            Vector3 position = MainCam.transform.position;
            Vector3 movedPosition = position + _moveSmoothEnd;
            MainCam.transform.position = movedPosition;
            // Lerping by deltaTime times the return rate decays the offset roughly exponentially:
            // at 60 fps with rate 4 each frame keeps about 93% of it; z is dropped, which the pan
            // deltas never set.
            _moveSmoothEnd = Vector2.Lerp(_moveSmoothEnd, Vector2.zero, (Time.deltaTime * this._moveSmoothReturn));
            this.UpdateMoveLimit();
        }
        if (this.smoothZoom)
        {
            Vector3 zoomPosition = MainCam.transform.position;
            Vector3 zoomTarget = new Vector3(zoomPosition.x, zoomPosition.y, -this._zoomEnd);
            // Eases only z, closing deltaTime times zoomSmoothSpeed of the remaining gap each
            // frame.
            MainCam.transform.position = Vector3.Lerp(zoomPosition, zoomTarget, (Time.deltaTime * this.zoomSmoothSpeed));
        }
    }
}
