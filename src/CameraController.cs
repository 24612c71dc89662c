/*
 * Owns the scene's main 2D camera and a 3D camera rig, and switches between them as the game's
 * view mode changes. Awake puts the game into 2D view with the main camera at its menu pose.
 * EnableController then wires the controller to game, level, object-creation and enemy-selection
 * events. Those events move the main camera to its game pose or a spawn point, or give the 3D rig
 * new targets. In 2D only the main camera's x and y move. In 3D the rig gets PhysicObject targets
 * and look-at objects, picked by view type through PhysicsController. A static Instance and the
 * current Player are shared with the rest of the game.
 */
using UnityEngine;

public class CameraController : ControllerBase
{
    [SerializeField]
    private Camera _mainCamera;
    [SerializeField]
    private Camera3D _camera3D;
    [SerializeField]
    private Transform _mainCamMenuTransform;
    [SerializeField]
    private Transform _mainCamGameTransform;
    public bool autoControlNewObject;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and after
    /// it is destroyed.
    /// </summary>
    public static CameraController Instance { get; protected set; }

    private Player _player;

    /// <summary>
    /// Raised by SetPlayer only when the player really changes; handlers get no argument and read
    /// the new player through GetPlayer.
    /// </summary>
    public static event System.Action OnNewPlayerControlChanged;

    public Camera GetMainCamera()
    {
        return _mainCamera;
    }

    public Camera3D GetCamera3D()
    {
        return _camera3D;
    }

    /// <summary>
    /// The main camera wins whenever it is active and enabled; otherwise the 3D rig's camera is
    /// returned if it is active. When neither is usable the result is null, which callers such as
    /// GetCameraWorldCentr must handle.
    /// </summary>
    public Camera GetActiveCamera()
    {
        if (GetMainCamera() != null && GetMainCamera().isActiveAndEnabled)
            return GetMainCamera();

        if (GetCamera3D() != null)
        {
            var cam = GetCamera3D().GetCamera();
            if (cam != null && cam.isActiveAndEnabled)
                return cam;
        }

        return null;
    }

    public Player GetPlayer()
    {
        return _player;
    }

    /// <summary>
    /// Takes the active camera's x and y with z forced to 0, for example a camera at (4, -2, -10)
    /// gives (4, -2, 0); with no active camera it returns Vector3.zero.
    /// </summary>
    public Vector3 GetCameraWorldCentr()
    {
        var cam = GetActiveCamera();
        if (cam == null)
            return Vector3.zero;

        return new Vector3(cam.transform.position.x, cam.transform.position.y, 0);
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        // Switches to 2D first, so the main camera is on and the 3D rig is off before the main
        // camera is placed at its menu anchor.
        Enable2DVision();
        SetMainCamMenuTransform();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    public override void EnableController()
    {
        // Each subscription here must have a matching unsubscription in DisableController;
        // enabling twice without disabling would make every handler run twice per event.
        GameControllerBase.OnGameStarted += MoveToLocalPlayerSpawnPoint;
        LevelController.OnPrepareToStartGameLevel += SetMainCamGameTransform;
        GameControllerBase.OnNewGameViewModeChanged += UpdateVisionMode;
        PlayObject.OnNewPlayObjectCreated += TryAutoControlNewObject;
        ObjectsDetectorBase.OnSelectedNewEnemyObject += OnNewSelectedEnemy_eventUpdate;
        base.EnableController();
    }

    public override void DisableController()
    {
        GameControllerBase.OnGameStarted -= MoveToLocalPlayerSpawnPoint;
        LevelController.OnPrepareToStartGameLevel -= SetMainCamGameTransform;
        GameControllerBase.OnNewGameViewModeChanged -= UpdateVisionMode;
        PlayObject.OnNewPlayObjectCreated -= TryAutoControlNewObject;
        ObjectsDetectorBase.OnSelectedNewEnemyObject -= OnNewSelectedEnemy_eventUpdate;
        base.DisableController();
    }

    /// <summary>
    /// Copies both position and rotation from the anchor, so the anchor transforms must be assigned
    /// whenever _mainCamera is.
    /// </summary>
    public void SetMainCamMenuTransform()
    {
        if (_mainCamera == null)
            return;

        _mainCamera.transform.position = _mainCamMenuTransform.position;
        _mainCamera.transform.rotation = _mainCamMenuTransform.rotation;
    }
    public void SetMainCamGameTransform()
    {
        if (_mainCamera == null)
            return;

        _mainCamera.transform.position = _mainCamGameTransform.position;
        _mainCamera.transform.rotation = _mainCamGameTransform.rotation;
    }

    public void EnableMainCamera(bool enable)
    {
        if (_mainCamera == null)
            return;

        _mainCamera.gameObject.SetActive(enable);
    }

    public void Enable3DCamera(bool enable)
    {
        if (_camera3D == null)
            return;

        _camera3D.gameObject.SetActive(enable);
    }

    public void SetPlayer(Player newPlayer)
    {
        // Ignores null and the player already held, so the event fires only on a real change.
        if (newPlayer == null || newPlayer == _player)
            return;

        _player = newPlayer;

        if (OnNewPlayerControlChanged == null)
            return;

        OnNewPlayerControlChanged();
    }

    /// <summary>
    /// Each lookup in the chain stops the move quietly when it returns null; the current level is
    /// only checked to exist and is not used for the position.
    /// </summary>
    public void MoveToLocalPlayerSpawnPoint()
    {
        LevelData currentLevel = LevelController.Instance.GetCurrentLevel();
        if (currentLevel == null)
            return;

        var player = PlayerController.Instance.GetLocalPlayer();
        if (player == null)
            return;

        var map = MapController.Instance.GetCurrentMap();
        if (map == null)
            return;

        var point = map.GetSpawnPoint(player);

        MoveToSpawnPoint(point);
    }

    public void MoveToSpawnPoint(SpawnPoint point)
    {
        if (point == null)
            return;

        MoveCameraTo(point.GetPosition());
    }

    private void TryAutoControlNewObject(PlayObject obj)
    {
        // Acts only when the active camera is the 3D rig's camera. GetType is compared exactly, so
        // subclasses of PhysicObject are skipped. A new object then becomes the follow target, and
        // any look-at object is cleared.
        if (GetActiveCamera() != GetCamera3D()?.GetCamera() || obj.GetType() != typeof(PhysicObject))
            return;

        GetCamera3D().UpdateTarget((PhysicObject)obj);
        GetCamera3D().UpdateObjLookAt(null);
    }

    private void OnNewSelectedEnemy_eventUpdate(PhysicObject obj)
    {
        GameControllerBase gameController = GameControllerBase.Instance;
        if (gameController == null)
            return;

        // Enemy selections only steer the rig's look-at in 3D view with the Control view type; in
        // any other mode the selection is ignored here.
        if (gameController.GetViewMode() == GameViewMode.View3D && gameController.GetView3DType() == GameView3DModeType.Control)
            GetCamera3D().UpdateObjLookAt(obj);
    }
    public void MoveCameraTo(Vector2 position)
    {
        if (_mainCamera == null)
            return;

        // Keeps the camera's current depth, e.g. at (0, 0, -10) a move to (5, 3) gives (5, 3,
        // -10).
        _mainCamera.transform.position = new Vector3(position.x, position.y, _mainCamera.transform.position.z);
    }

    public void UpdateVisionMode(GameViewMode mode)
    {
        // Modes other than View2D and View3D change nothing.
        switch (mode)
        {
            case GameViewMode.View2D:
                Enable2DVision();
                break;

            case GameViewMode.View3D:
                Enable3DVision();
                break;
        }
    }

    /// <summary>
    /// The rig is moved to the target before it starts following it; then the main camera is turned
    /// off and the rig turned on.
    /// </summary>
    public void Enable3DVision(PhysicObject target)
    {
        if (GetCamera3D() != null)
            GetCamera3D().MoveToTarget(target);

        if (GetCamera3D() != null)
            GetCamera3D().UpdateTarget(target);

        EnableMainCamera(false);
        Enable3DCamera(true);
    }

    public void Enable3DVision()
    {
        // Same steps as the overload above, with a random physics object as the target.
        var targetObj = PhysicsController.Instance.GetRandomObject();
        if (GetCamera3D() != null)
            GetCamera3D().MoveToTarget(targetObj);

        if (GetCamera3D() != null)
            GetCamera3D().UpdateTarget(targetObj);

        EnableMainCamera(false);
        Enable3DCamera(true);
    }

    public void Enable2DVision()
    {
        EnableMainCamera(true);
        Enable3DCamera(false);
        // Unlike the camera toggles this calls the rig directly, so _camera3D must be assigned;
        // clearing the target stops the hidden rig from following anything.
        GetCamera3D().UpdateTarget(null);
    }

    public void NextTarget()
    {
        GameControllerBase gameController = GameControllerBase.Instance;
        if (gameController == null)
            return;

        GameView3DModeType gameMode = gameController.GetView3DType();
        // The index of the current target in PhysicsController's object array is where the step to
        // the next object starts.
        int objectIndex = PhysicsController.Instance.GetObjectArrayId(GetCamera3D().GetTarget());
        PhysicObject nextTarget = null;
        PhysicObject nextLookAt = null;
        switch (gameMode)
        {
            // Control mode steps only through StarGiant objects of the player's team class and
            // keeps the currently selected enemy as the look-at; without a player nothing changes.
            case GameView3DModeType.Control:
                if (GetPlayer() == null)
                    return;

                nextTarget = PhysicsController.Instance.GetNextObject(objectIndex, PlayObjectType.StarGiant, GetPlayer().GetTeam().TeamClass);
                nextLookAt = ObjectsDetectorBase.Instance?.GetEnemySelectedObject();
                break;

            // Spectator mode steps through any object and leaves the look-at null, so it is
            // cleared.
            case GameView3DModeType.Spectator:
                nextTarget = PhysicsController.Instance.GetNextObject(objectIndex);
                break;
        }

        // For a view type not handled above both values stay null, so the rig's target and look-at
        // are both cleared.
        GetCamera3D().UpdateTarget(nextTarget);
        GetCamera3D().UpdateObjLookAt(nextLookAt);
    }

    public void PrevTarget()
    {
        GameControllerBase gameController = GameControllerBase.Instance;
        if (gameController == null)
            return;

        GameView3DModeType gameMode = gameController.GetView3DType();
        // Mirrors NextTarget but steps backwards from the current target's index.
        int objectIndex = PhysicsController.Instance.GetObjectArrayId(GetCamera3D().GetTarget());
        PhysicObject nextTarget = null;
        PhysicObject nextLookAt = null;
        switch (gameMode)
        {
            case GameView3DModeType.Control:
                if (GetPlayer() == null)
                    return;

                nextTarget = PhysicsController.Instance.GetPrevObject(objectIndex, PlayObjectType.StarGiant, GetPlayer().GetTeam().TeamClass);
                nextLookAt = ObjectsDetectorBase.Instance?.GetEnemySelectedObject();
                break;

            case GameView3DModeType.Spectator:
                nextTarget = PhysicsController.Instance.GetPrevObject(objectIndex);
                break;
        }

        GetCamera3D().UpdateTarget(nextTarget);
        GetCamera3D().UpdateObjLookAt(nextLookAt);
    }

    public void RandomTarget()
    {
        GameControllerBase gameController = GameControllerBase.Instance;
        if (gameController == null)
            return;

        // Same mode rules as NextTarget, but the choice is random, so the current target's index
        // is not needed.
        GameView3DModeType gameMode = gameController.GetView3DType();
        PhysicObject nextTarget = null;
        PhysicObject nextLookAt = null;
        switch (gameMode)
        {
            case GameView3DModeType.Control:
                if (GetPlayer() == null)
                    return;

                nextTarget = PhysicsController.Instance.GetRandomObject(PlayObjectType.StarGiant, GetPlayer().GetTeam().TeamClass);
                nextLookAt = ObjectsDetectorBase.Instance?.GetEnemySelectedObject();
                break;

            case GameView3DModeType.Spectator:
                nextTarget = PhysicsController.Instance.GetRandomObject();
                break;
        }

        GetCamera3D().UpdateTarget(nextTarget);
        GetCamera3D().UpdateObjLookAt(nextLookAt);
    }
}
