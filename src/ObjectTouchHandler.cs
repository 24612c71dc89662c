/*
 * Turns a press, drag and release in Object control mode into a slingshot launch. A press inside a
 * valid creation area starts aiming at StartPoint and dragging moves EndPoint. On release the
 * local player's selected object is launched opposite the drag if it went past minDistance;
 * otherwise the aim is just cancelled. StartPoint and EndPoint are screen positions, with
 * Vector2.zero meaning unset. Drag length past minDistance, capped by CorrectedEndPoint, maps
 * linearly onto the selected object's impulse range. UpdateUI creates and destroys the aiming
 * markers to match IsAiming, and UpdateMe draws the predicted path while the drag is long enough.
 */
using System;
using UnityEngine;

public class ObjectTouchHandler : TouchHandler
{
    public float impulsePerDistancePoint = 0.1f;
    public float maxDistance = 300f;
    public float minDistance = 10f;
    /// <summary>
    /// Distance from the camera at which marker prefabs are placed when screen points are turned
    /// into world points.
    /// </summary>
    public float pointDistanceFromCam = 50f;
    public GameObject launchPointPref;
    public GameObject fingerPointPref;
    public GameObject arrowDirPref;
    public GameObject startLaunchPref;
    private Transform _launchPoint;
    private Transform _fingerPoint;
    private Transform _arrowPoint;
    /// <summary>
    /// Object chosen when aiming began; it supplies the impulse range and is cleared by
    /// CancelAiming.
    /// </summary>
    private CreatableObjectData _selectedToLaunch;
    /// <summary>
    /// Preview instance made by the selected data's CreateLayout at the start point, and fed to
    /// MovePrediction for the trajectory.
    /// </summary>
    private PhysicObject _objectLayout;

    /// <summary>
    /// Static, unlike the other two events, so subscribers need no instance.
    /// </summary>
    public static event Action<Vector3> OnStartAiming;
    public event Action OnCancelAiming;
    public event Action<PhysicObject> OnLaunchObject;

    public ObjectTouchHandler()
    {
    }

    public static ObjectTouchHandler Instance { get; protected set; }

    public CreatableObjectData GetSelectedToLaunch() => _selectedToLaunch;
    
    public PhysicObject GetObjectLayout() => _objectLayout;

    public Vector2 StartPoint { get; protected set; }
    public Vector2 EndPoint { get; protected set; }

    /// <summary>
    /// Length of the drag in screen pixels.
    /// </summary>
    public float GetFingerDistance() => (StartPoint - EndPoint).magnitude;
    public bool IsAiming { get; protected set; }

    public bool IsLaunchingDistance() => GetFingerDistance() > minDistance;

    /// <summary>
    /// Drag length beyond the minDistance dead zone, never negative: a drag of 40 with minDistance
    /// 10 gives 30.
    /// </summary>
    public float GetLaunchDistance()
    {
        float distance = GetFingerDistance() - minDistance;
        return distance > 0f ? distance : 0f;
    }

    /// <summary>
    /// Points from the finger back to the start, so the launch goes opposite the drag; unlike
    /// GetAimDirection it does not check the aiming state.
    /// </summary>
    public Vector3 GetLaunchDirection() => (StartPoint - EndPoint).normalized;

    public Vector2 GetAimDirection()
    {
        // Zero vectors stand for unset points, so before aiming or after a cancel this gives no
        // direction.
        if (!this.IsAiming || StartPoint == Vector2.zero || EndPoint == Vector2.zero) return Vector2.zero;
        return (StartPoint - EndPoint).normalized;
    }

    /// <summary>
    /// Once the new point's launch distance exceeds maxDistance, the point is pushed back toward the
    /// start point by the excess. This caps the stored drag.
    /// </summary>
    protected Vector3 CorrectedEndPoint(Vector3 endPoint)
    {
		// With minDistance 10 and maxDistance 300, a point 400 from the start has launch distance
		// 390 and excess 90; moved 90 toward the start it leaves a 310 drag and a launch distance
		// of exactly 300.
		Vector2 toStart = StartPoint - (Vector2)endPoint;
		float launchDistance = toStart.magnitude - this.minDistance;
		if (launchDistance <= this.maxDistance) return endPoint;
		float excess = launchDistance - this.maxDistance;
		return endPoint + (Vector3)(toStart.normalized * excess);
    }

    public int GetDistancePercents()
    {
		// Truncates to an int, so 150 out of 300 gives 50; the cap holds the result at 100.
		int percents = (int)(GetLaunchDistance() / this.maxDistance * 100f);
        if (percents > 100)
        {
            percents = 100;
        }
        return percents;
    }

    /// <summary>
    /// Returns an impulse, not a 0 to 1 factor, by interpolating between the selected object's min
    /// and max: with 5 and 20 and a launch distance of 150 out of 300 it gives 12.5; with nothing
    /// selected it gives 0.
    /// </summary>
    public float GetLaunchImpulseFactor()
    {
		if (this._selectedToLaunch == null) return 0f;
		float factor = GetLaunchDistance() / this.maxDistance;
		float maxImpulse = this._selectedToLaunch.maxLaunchImpulse;
		float minImpulse = this._selectedToLaunch.minLaunchImpulse;
		return minImpulse + factor * (maxImpulse - minImpulse);
    }

    public Vector2 GetLaunchForce()
    {
        if (GetSelectedToLaunch() == null)
        {
            return Vector2.zero;
        }
		float impulse = GetLaunchImpulseFactor();
        // Clamps into the object's impulse range in case the distance fraction falls outside 0 to
        // 1.
        if (impulse < GetSelectedToLaunch().minLaunchImpulse)
        {
            impulse = GetSelectedToLaunch().minLaunchImpulse;
        }
        if (impulse > GetSelectedToLaunch().maxLaunchImpulse)
        {
            impulse = GetSelectedToLaunch().maxLaunchImpulse;
        }
        // Zero when not aiming, because GetAimDirection is then zero.
        return impulse * GetAimDirection();
    }

    /// <summary>
    /// Same clamped impulse as GetLaunchForce without the direction; EndAiming pairs it with
    /// GetLaunchDirection.
    /// </summary>
    public float GetLaunchImpulse()
    {
        if (GetSelectedToLaunch() == null)
        {
            return 0f;
        }
		float impulse = GetLaunchImpulseFactor();
        if (impulse < GetSelectedToLaunch().minLaunchImpulse)
        {
            impulse = GetSelectedToLaunch().minLaunchImpulse;
        }
        if (impulse > GetSelectedToLaunch().maxLaunchImpulse)
        {
            impulse = GetSelectedToLaunch().maxLaunchImpulse;
        }
        return impulse;
    }

    public Vector3 GetSpawnPoint()
    {
		Vector3 worldPos = MathExt.ScreenToWorldPos(this.MainCam, this.StartPoint);
		// The world point is flattened onto the z = 0 plane.
		return new Vector3(worldPos.x, worldPos.y, 0f);
    }

    private Transform CreatePoint(GameObject pref, Vector3 pos)
    {
        // No marker is made before aiming has set a start point or when the prefab is missing; the
        // caller gets null, and UpdateUI tries again on its next call.
        if ((StartPoint == Vector2.zero) || (pref == null))
        {
            return null;
        }
        GameObject instance = Instantiate(pref);
        instance.transform.position = pos;
        return instance.transform;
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
        IsAiming = false;
        // Starts idle with both points unset.
        StartPoint = Vector3.zero;
        EndPoint = Vector3.zero;
        // Any switch away from Object mode cancels an aim in progress.
        TouchController.OnNewControlTypeChanged += UpdateControlTypeChange;
        base.EnableController();
    }

    public override void DisableController()
    {
        TouchController.OnNewControlTypeChanged -= UpdateControlTypeChange;
        base.DisableController();
    }

    public void UpdateControlTypeChange()
    {
        if (TouchController.ControlType != TouchControlType.Object)
        {
            CancelAiming();
        }
    }

    public void UpdateUI()
    {
        if (IsAiming)
        {
            // Each marker is made lazily once per aim and reused until the aim ends.
            if (_objectLayout == null)
            {
                // IsAiming is only set true by StartAiming after the selection is stored, so the
                // selection is present here.
                _objectLayout = GetSelectedToLaunch().CreateLayout(MathExt.ScreenToWorldPos(MainCam, StartPoint));
            }
            if (_launchPoint == null)
            {
                _launchPoint = CreatePoint(launchPointPref, MathExt.ScreenToWorldPos(MainCam, StartPoint, pointDistanceFromCam));
            }
            // The arrow appears only once the drag passes minDistance.
            if (IsLaunchingDistance())
            {
                if (_arrowPoint == null)
                {
                    _arrowPoint = CreatePoint(arrowDirPref, MathExt.ScreenToWorldPos(MainCam, StartPoint, pointDistanceFromCam));
                }
            }
            if (_fingerPoint == null)
            {
                _fingerPoint = CreatePoint(fingerPointPref, MathExt.ScreenToWorldPos(MainCam, EndPoint, pointDistanceFromCam));
            }
            if (_fingerPoint != null)
            {
                // The finger marker follows EndPoint on every update.
                _fingerPoint.position = MathExt.ScreenToWorldPos(MainCam, EndPoint, pointDistanceFromCam);
            }
            if (_arrowPoint != null)
            {
                if (IsLaunchingDistance())
                {
                    Vector3 arrowPos = MathExt.ScreenToWorldPos(MainCam, StartPoint + GetAimDirection(), pointDistanceFromCam);
                    // Vector2.Angle is unsigned, 0 to 180; a positive cross z means the aim turns
                    // counter-clockwise from up, so 360 minus the angle is used. Negating it for
                    // the z rotation then aims the arrow: aiming left gives 270 and a rotation of
                    // -270, the same as +90, which turns up into left.
                    float angle = Vector2.Angle(Vector2.up, GetAimDirection());
                    if (Vector3.Cross(Vector2.up, GetAimDirection()).z > 0f)
                    {
                        angle = 360f - angle;
                    }
                    Vector3 eulerAngles = _arrowPoint.transform.eulerAngles;
                    _arrowPoint.transform.eulerAngles = new Vector3(eulerAngles.x, eulerAngles.y, -angle);
                }
                else
                {
                    // Moving back inside minDistance removes the arrow; the field is not reset,
                    // and the null check above relies on Unity reporting a destroyed object as
                    // null so a new arrow is made later.
                    Destroy(_arrowPoint.gameObject);
                }
            }
        }
        else
        {
            // Not aiming: remove every marker that exists.
            if (_objectLayout != null)
            {
                Destroy(_objectLayout.gameObject);
            }
            if (_launchPoint != null)
            {
                Destroy(_launchPoint.gameObject);
            }
            if (_fingerPoint != null)
            {
                Destroy(_fingerPoint.gameObject);
            }
            if (_arrowPoint != null)
            {
                Destroy(_arrowPoint.gameObject);
            }
        }
    }

    /// <summary>
    /// Spawns the FX prefab at the start point through CreatePoint; the returned instance is not
    /// stored, so this code never removes it.
    /// </summary>
    public void CreateStartLaunchFX()
    {
        if (!IsAiming || (FXController.Instance.createObjectFX == null))
        {
            return;
        }
        CreatePoint(FXController.Instance.createObjectFX, MathExt.ScreenToWorldPos(MainCam, StartPoint, pointDistanceFromCam));
    }

    private void StartAiming(Player player, Vector3 startPoint)
    {
        if (IsAiming)
        {
            return;
        }
        CreatableObjectData selectedObjectToLaunch = player.SelectedObjectToLaunch;
        if (selectedObjectToLaunch == null)
        {
            return;
        }
		// Aiming only starts where the creation-area controller accepts the point for the player's
		// team and the object's type.
		if (!ObjectCreationAreaController.Instance.IsCreationPoint(startPoint, player.GetTeam().TeamClass, selectedObjectToLaunch.GetObjectType())) return;
		StartPoint = startPoint;
		// Start and end coincide at first, so the drag length is zero and no arrow shows yet.
		EndPoint = startPoint;
        _selectedToLaunch = selectedObjectToLaunch;
        IsAiming = true;
        UpdateUI();
        // Listeners receive the screen start point.
        if (OnStartAiming == null) return;
        OnStartAiming(StartPoint);
    }

    private void UpdateAiming(Vector3 endPoint)
    {
        if (!IsAiming)
        {
            return;
        }
		// The stored end point is capped so the launch distance never goes above maxDistance.
		EndPoint = CorrectedEndPoint(endPoint);
        UpdateUI();
    }

    private void EndAiming()
    {
        // With nothing selected this returns without calling CancelAiming.
        if (GetSelectedToLaunch() == null)
        {
            return;
        }
        // Releases within minDistance launch nothing.
        if (IsAiming && IsLaunchingDistance())
        {
            Player localPlayer = PlayerController.Instance.GetLocalPlayer();
            // Hands the spawn point, direction and clamped impulse to EnergyController, which
            // creates and launches the object.
            EnergyController.Instance.CreateAndLaunchPhysicObject(localPlayer, GetSpawnPoint(), GetLaunchDirection(), GetLaunchImpulse());
        }
		// Every release that gets this far ends the aim, whether or not it launched.
		CancelAiming();
    }

    public void CancelAiming()
    {
        // Returns to idle; UpdateUI then destroys the markers because IsAiming is false.
        IsAiming = false;
        _selectedToLaunch = null;
        StartPoint = Vector3.zero;
        EndPoint = Vector3.zero;
        UpdateUI();
        if (OnCancelAiming == null) return;
        OnCancelAiming();
    }

    protected override void ResetActionValues()
    {
        base.ResetActionValues();
        CancelAiming();
    }

    protected override void OnClick(Touch touch)
    {
        base.OnClick(touch);
        if (TouchController.ControlType != TouchControlType.Object)
        {
            return;
        }
        Player localPlayer = PlayerController.Instance.GetLocalPlayer();
        if (localPlayer == null)
        {
            return;
        }
        if (!IsAiming)
        {
            // A press starts an aim only when idle; the UpdateAiming that follows sets the end
            // point to the press position, so during an existing aim the end point just jumps
            // there.
            StartAiming(localPlayer, touch.position);
        }
        UpdateAiming(touch.position);
    }

    protected override void OnDoubleClick(Touch touch)
    {
        base.OnDoubleClick(touch);
        if (TouchController.ControlType != TouchControlType.Object)
        {
            return;
        }
        // A double tap in Object mode hands control back to the map.
        TouchController.ControlType = TouchControlType.Map;
    }

    protected override void OnMove(Touch touch)
    {
        base.OnMove(touch);
        if (TouchController.ControlType != TouchControlType.Object)
        {
            return;
        }
        // Drags only update an aim already in progress and never start one.
        CreatableObjectData selectedObjectToLaunch = PlayerController.Instance.GetLocalPlayer().SelectedObjectToLaunch;
        if (selectedObjectToLaunch == null)
        {
            return;
        }
        if (IsAiming)
        {
            UpdateAiming(touch.position);
        }
    }

    protected override void OnCanceled(Touch touch)
    {
        base.OnCanceled(touch);
        if (TouchController.ControlType != TouchControlType.Object)
        {
            return;
        }
        CreatableObjectData selectedObjectToLaunch = PlayerController.Instance.GetLocalPlayer().SelectedObjectToLaunch;
        if (selectedObjectToLaunch == null)
        {
            return;
        }
        if (IsAiming)
        {
            // Both a touch end and a touch cancel release the shot through EndAiming.
            EndAiming();
        }
    }

    protected override void OnMouseClick()
    {
        base.OnMouseClick();
        if (TouchController.ControlType != TouchControlType.Object)
        {
            return;
        }
        Player localPlayer = PlayerController.Instance.GetLocalPlayer();
        if (localPlayer == null)
        {
            return;
        }
        if (!IsAiming)
        {
            // The mouse path mirrors OnClick, using the pointer position.
            StartAiming(localPlayer, Input.mousePosition);
        }
        UpdateAiming(Input.mousePosition);
    }

    protected override void OnMouseDoubleClick()
    {
        base.OnMouseDoubleClick();
        if (TouchController.ControlType != TouchControlType.Object)
        {
            return;
        }
        TouchController.ControlType = TouchControlType.Map;
    }

    protected override void OnMouseMove(Vector2 deltaPos)
    {
        base.OnMouseMove(deltaPos);
        if (TouchController.ControlType != TouchControlType.Object)
        {
            return;
        }
        CreatableObjectData selectedObjectToLaunch = PlayerController.Instance.GetLocalPlayer().SelectedObjectToLaunch;
        if (selectedObjectToLaunch == null)
        {
            return;
        }
        if (IsAiming)
        {
            // Uses the absolute pointer position; the passed delta is ignored.
            UpdateAiming(Input.mousePosition);
        }
    }

    protected override void OnMouseUp()
    {
        base.OnMouseUp();
        if (TouchController.ControlType != TouchControlType.Object)
        {
            return;
        }
        CreatableObjectData selectedObjectToLaunch = PlayerController.Instance.GetLocalPlayer().SelectedObjectToLaunch;
        if (selectedObjectToLaunch == null)
        {
            return;
        }
        if (IsAiming)
        {
            EndAiming();
        }
    }

    public override void UpdateMe()
    {
        // Input is read only while the game is started and Object mode is active; base.UpdateMe
        // then calls the handlers above.
        if (GameControllerBase.State != GameState.Started) return;

        if (TouchController.ControlType != TouchControlType.Object)
        {
            return;
        }
        base.UpdateMe();
        if (IsAiming)
        {
            if (IsLaunchingDistance())
            {
                // No path can be predicted without the selected data and its preview object.
                if (_selectedToLaunch == null || _objectLayout == null)
                {
                    return;
                }
                // Predicts the preview object's path under the current launch force and draws it
                // from the launch marker.
                var vectorArray = MovePrediction.Instance.GetPredictionForcePoints(GetObjectLayout(), GetLaunchForce(), 1.5f);
                MoveDrawer.Instance.Draw(_launchPoint.transform.position, vectorArray);
            }
            else
            {
                // Within minDistance any drawn path is cleared.
                MoveDrawer.Instance.Clear();
            }
        }
    }
}
