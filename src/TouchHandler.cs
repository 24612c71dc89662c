/*
 * Reads Unity mouse or touch input each frame and turns it into virtual hooks that subclasses
 * override: click, double click, move, scroll, release, pinch and cancel. With touchControl off it
 * follows the left mouse button and scroll wheel. With it on it follows one-finger taps and drags
 * and two-finger pinches, and only resets pinch state for other finger counts. UpdateMe calls
 * UpdateTouchHandler once per frame, and move and pinch amounts can be rescaled from the current
 * screen size to _baseResolution so they feel the same at any resolution.
 */
using UnityEngine;

public class TouchHandler : ControllerBase
{
    [SerializeField]
    private bool touchControl = true;
    private Touch _lastTouch;
    [SerializeField]
    protected float _doubleClickMaxTime = 0.1f;
    [SerializeField]
    protected float _doubleClickMaxDistance = 5f;
    [SerializeField]
    protected float _distanceToMove = 3f;
    [SerializeField]
    protected bool _deltaPositionRelativeToResolution = true;
    [SerializeField]
    protected Vector2 _baseResolution = new Vector2(1334f, 750f);
    /// <summary>
    /// Screen size, captured once in Awake.
    /// </summary>
    protected Vector2 _curResolution;
    /// <summary>
    /// Time of the last press, with 0 meaning none yet; the mouse and touch paths share it.
    /// </summary>
    private float _mouseLeftLastTime;
    /// <summary>
    /// Finger distance when the current pinch began, with 0 meaning no pinch.
    /// </summary>
    private float _pinchLastDistance;
    /// <summary>
    /// Press position for the dead-zone test, zeroed once a drag starts.
    /// </summary>
    private Vector2 _mouseLeftStartPosition = Vector2.zero;
    /// <summary>
    /// Pointer position from the previous frame for mouse deltas, with zero meaning unset.
    /// </summary>
    private Vector2 _mouseLeftLastPosition = Vector2.zero;
    private Vector2 _lastTapPosition;

    public TouchHandler()
    {
        // Instance is static on this base class, so it holds whichever handler was constructed or
        // awoke last.
        Instance = this;
    }

    public static TouchHandler Instance { get; protected set; }

    /// <summary>
    /// With the default base size on a 2668 by 1500 screen both factors are 0.5, so a 100-pixel
    /// drag is reported as 50.
    /// </summary>
    public float ResolutionFactorX
    {
        get { return this._baseResolution.x / this._curResolution.x; }
    }

    public float ResolutionFactorY
    {
        get { return this._baseResolution.y / this._curResolution.y; }
    }

    public Vector2 RelativeDeltaPos(Vector2 deltaPos)
    {
        return new Vector2(deltaPos.x * ResolutionFactorX, deltaPos.y * ResolutionFactorY);
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        _curResolution = new Vector2(Screen.width, Screen.height);
        // Lets touches also drive Unity's mouse emulation.
        Input.simulateMouseWithTouches = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    public override void UpdateMe()
    {
        UpdateTouchHandler();
    }

    protected virtual void ResetActionValues()
    {
        _mouseLeftLastPosition = Vector2.zero;
        // Clearing the last press time makes the next press a single click.
        _mouseLeftLastTime = 0f;
    }

    protected virtual void UpdateTouchHandler()
    {
        base.UpdateMe();
        if (!this.touchControl)
        {
            // Release is handled before press, so a release and a new press in the same frame
            // reach the hooks in that order.
            if (Input.GetMouseButtonUp(0))
            {
                this._mouseLeftLastPosition = Vector2.zero;
                this._mouseLeftStartPosition = Vector2.zero;
                this.OnMouseUp();
            }
            if (Input.GetMouseButtonDown(0))
            {
                // On the first press the last time is set to now, so elapsed is 0 and the press
                // counts as a click.
                if (this._mouseLeftLastTime == 0f)
                {
                    this._mouseLeftLastTime = Time.time;
                }
                float elapsed = Time.time - this._mouseLeftLastTime;
                this._mouseLeftLastTime = Time.time;
                this._mouseLeftStartPosition = Input.mousePosition;
                // With the default 0.1 s, presses at 5.00 and 5.08 give 0.08 and a double click; a
                // further press at 5.20 gives 0.12 and a click.
                if ((elapsed > 0f) && (elapsed <= this._doubleClickMaxTime))
                {
                    this.OnMouseDoubleClick();
                }
                else
                {
                    this.OnMouseClick();
                }
            }
            if (Input.GetMouseButton(0))
            {
                // The first held frame has no previous position, so its delta is zero.
                if (this._mouseLeftLastPosition == Vector2.zero)
                {
                    this._mouseLeftLastPosition = Input.mousePosition;
                }
                Vector2 mousePosition = Input.mousePosition;
                Vector2 delta = mousePosition - this._mouseLeftLastPosition;
                this._mouseLeftLastPosition = Input.mousePosition;
                // Moves are held back until the pointer is _distanceToMove from where the press
                // began, while the last position keeps being tracked.
                if (((Vector2)Input.mousePosition - this._mouseLeftStartPosition).magnitude < this._distanceToMove)
                {
                    return;
                }
                // With the start zeroed, the dead-zone test measures from the screen origin, so
                // later frames of the same drag pass it.
                this._mouseLeftStartPosition = Vector2.zero;
                if (this._deltaPositionRelativeToResolution)
                {
                    delta = this.RelativeDeltaPos(delta);
                }
                this.OnMouseMove(delta);
            }
            // Scroll fires on every frame the wheel moved, whatever the button state.
            if (Input.mouseScrollDelta.magnitude > 0f)
            {
                this.OnMouseScroll();
            }
        }
        else if (Input.touchCount > 0)
        {
            switch (Input.touchCount)
            {
                case 1:
                    {
                        Touch touch = Input.GetTouch(0);
                        // Any single-finger frame ends a pinch, so the next pinch measures its own
                        // start distance.
                        this._pinchLastDistance = 0f;
                        if (touch.phase == TouchPhase.Began)
                        {
                            if (this._mouseLeftLastTime == 0f)
                            {
                                this._mouseLeftLastTime = Time.time;
                            }
                            float elapsed = Time.time - this._mouseLeftLastTime;
                            this._mouseLeftLastTime = Time.time;
                            this._mouseLeftStartPosition = touch.position;
                            // The distance limit is from the previous tap to this one.
                            float tapDistance = (touch.position - this._lastTapPosition).magnitude;
                            this._lastTapPosition = touch.position;
                            // A double tap needs both a short gap and a nearby position; the tap
                            // position is updated either way.
                            if (((tapDistance <= this._doubleClickMaxDistance) && (elapsed > 0f)) && (elapsed <= this._doubleClickMaxTime))
                            {
                                this.OnDoubleClick(touch);
                            }
                            else
                            {
                                this.OnClick(touch);
                            }
                        }
                        if (touch.phase == TouchPhase.Moved)
                        {
                            if (this._mouseLeftLastPosition == Vector2.zero)
                            {
                                this._mouseLeftLastPosition = touch.position;
                            }
                            this._mouseLeftLastPosition = touch.position;
                            if ((touch.position - this._mouseLeftStartPosition).magnitude < this._distanceToMove)
                            {
                                return;
                            }
                            this._mouseLeftStartPosition = Vector2.zero;
                            if (this._deltaPositionRelativeToResolution)
                            {
                                // Touch is a struct, so the rescaled delta goes only into this
                                // local copy handed to OnMove.
                                touch.deltaPosition = this.RelativeDeltaPos(touch.deltaPosition);
                            }
                            this.OnMove(touch);
                        }
                        if ((touch.phase == TouchPhase.Canceled) || (touch.phase == TouchPhase.Ended))
                        {
                            this._mouseLeftLastPosition = Vector2.zero;
                            this._mouseLeftStartPosition = Vector2.zero;
                            // Both Ended and Canceled reach subclasses as OnCanceled.
                            this.OnCanceled(touch);
                        }
                        break;
                    }
                case 2:
                    {
                        Touch firstTouch = Input.GetTouch(0);
                        Touch secondTouch = Input.GetTouch(1);
                        // The pinch only advances while both fingers move; otherwise its start
                        // distance is reset.
                        if ((firstTouch.phase == TouchPhase.Moved) && (secondTouch.phase == TouchPhase.Moved))
                        {
                            Touch[] touchArray = new Touch[] { firstTouch, secondTouch };
                            Vector2 difference = firstTouch.position - secondTouch.position;
                            if (this._deltaPositionRelativeToResolution)
                            {
                                difference = this.RelativeDeltaPos(difference);
                            }
                            float magnitude = difference.magnitude;
                            // The first moving frame stores the distance and gives a zero delta,
                            // so no pinch event fires yet.
                            if (this._pinchLastDistance == 0f)
                            {
                                this._pinchLastDistance = magnitude;
                            }
                            // The stored distance is only set when zero, so this delta is measured
                            // from the pinch start, not the last frame: fingers moved from 200 to
                            // 260 apart report 60.
                            float deltaDistance = magnitude - this._pinchLastDistance;
                            if (Mathf.Abs(deltaDistance) > 0f)
                            {
                                this.OnPinch(touchArray, deltaDistance);
                            }
                        }
                        else
                        {
                            this._pinchLastDistance = 0f;
                        }
                        break;
                    }
                default:
                    {
                        this._pinchLastDistance = 0f;
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Empty hooks for subclasses; deltaPos is already scaled to the base resolution when that
    /// option is on.
    /// </summary>
    protected virtual void OnMouseMove(Vector2 deltaPos)
    {
    }

    protected virtual void OnMouseClick()
    {
    }

    protected virtual void OnMouseDoubleClick()
    {
    }

    protected virtual void OnMouseScroll()
    {
    }

    protected virtual void OnMouseUp()
    {
    }

    protected virtual void OnMove(Touch touch)
    {
    }

    protected virtual void OnPinch(Touch[] touches, float deltaDistance)
    {
    }

    protected virtual void OnClick(Touch touch)
    {
    }

    protected virtual void OnDoubleClick(Touch touch)
    {
    }

    protected virtual void OnCanceled(Touch touch)
    {
    }
}
