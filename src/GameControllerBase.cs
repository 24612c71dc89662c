/*
 * Runs the lifecycle of a match: a delayed level start, pause and resume, restart, exit to menu,
 * and the defeat and win decisions. StartGame shows the loading screen, raises
 * OnPrepareToLoadGameLevel and runs PrepareToLoadLevelTimer, which waits _startGameDelay, asks
 * LevelController to start the level, starts the AI, gives the camera the local player, marks
 * State as Started and hides the loading screen. The game controllers are switched on through
 * PrepareToStartGame, which EnableController subscribes to
 * LevelController.OnPrepareToStartGameLevel. Removing a star giant leads to
 * CheckObjectTeamToDefeat, which defeats a team that has no generators left and then asks
 * PlayerController for a winner. Instance and State are static, so every reader shares them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
    
public class GameControllerBase : ControllerBase
{
    static public Action OnGameStarted;

    static public Action OnGamePaused;
    static public Action OnReturnToGame;
    static public Action OnGameEnded;

    static public Action OnLocalPlayerWin;
    static public Action OnLocalPlayerDefeat;

    static public Action<PhysicObject> OnDestroyLastTeamGiant;

    static public Action OnPrepareToLoadGameLevel;

    /// <summary>
    /// The delay is counted down with scaled Time.deltaTime, so the wait runs at the current
    /// Time.timeScale.
    /// </summary>
    [SerializeField]
    protected float _startGameDelay = 1;

    public float endGameSlowMode = 0.3f;
    /// <summary>
    /// ReturnToGame, RestartGame and ExitToMenu write this back to Time.timeScale, which undoes the
    /// zero that Pause sets.
    /// </summary>
    [SerializeField]
    protected float normalTimeSpeed = 1;

    [SerializeField]
    private GameType gameType = GameType.SinglePlayer;

    [SerializeField]
    private GameViewMode viewMode = GameViewMode.View2D;
    [SerializeField]
    private GameView3DModeType view3DModeType = GameView3DModeType.Spectator;
    [SerializeField]
    private bool fixedViewMode = false;
    [SerializeField]
    private bool fixed3DViewMode = false;

    /// <summary>
    /// The two setters raise these after updating the field, so handlers that read GetViewMode or
    /// GetView3DType see the new value.
    /// </summary>
    static public event Action<GameViewMode> OnNewGameViewModeChanged;
    static public event Action<GameView3DModeType> OnNewGameView3DModeTypeChanged;

    public event Action<Player> OnPlayerDefeat;
    public event Action<Player> OnAddNewPlayer;

    public GameType GetGameType()
    {
        return gameType;
    }

    /// <summary>
    /// Awake and EnableController both set this. OnDestroy clears it only while it still points at
    /// this object, so a newer controller is not nulled.
    /// </summary>
    public static GameControllerBase Instance { get; set; }
    public static GameState State { get; protected set; }

    public float GetNormalTimeSpeed()
    {
        return normalTimeSpeed;
    }

    public bool IsFixedViewMode()
    {
        return fixedViewMode;
    }

    public bool IsFixed3DViewMode()
    {
        return fixed3DViewMode;
    }

    public GameViewMode GetViewMode()
    {
        return viewMode;
    }

    public GameView3DModeType GetView3DType()
    {
        return view3DModeType;
    }

    protected override void Awake()
    {
        base.Awake();

        Instance = this;
        // Every new controller resets the shared State, whatever an earlier instance left in it.
        State = GameState.NotStarted;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public override void EnableController()
    {
        // Re-enabling makes this controller the current Instance again before it subscribes to the
        // UI, play object and level events.
        Instance = this;
        UIGame.OnSelectObjectToLaunch += UpdateLocalPlayerSelectedToLaunch;
        PlayObject.OnPlayObjectRemoved += CheckObjectTeamToDefeat;
        LevelController.OnPrepareToStartGameLevel += PrepareToStartGame;
        base.EnableController();
    }

    public override void DisableController()
	{
        // Resetting State here lets a later PrepareToLoadLevelTimer pass its "already Started"
        // guard.
        State = GameState.NotStarted;
        UIGame.OnSelectObjectToLaunch -= UpdateLocalPlayerSelectedToLaunch;
        PlayObject.OnPlayObjectRemoved -= CheckObjectTeamToDefeat;
        LevelController.OnPrepareToStartGameLevel -= PrepareToStartGame;
        
        base.DisableController();
	}

    public void SetViewMode(GameViewMode mode)
    {
        viewMode = mode;
        if (OnNewGameViewModeChanged != null)
        {
            OnNewGameViewModeChanged(viewMode);
        }
    }

    public void SetView3DModeType(GameView3DModeType modeType)
    {
        view3DModeType = modeType;
        if (OnNewGameView3DModeTypeChanged != null)
        {
            OnNewGameView3DModeTypeChanged(view3DModeType);
        }
    }

    public virtual void UpdateLocalPlayerSelectedToLaunch(CreatableObjectData objToLaunch)
    {
        Player localPlayer = PlayerController.Instance.GetLocalPlayer();
        // Without a local player the selection is dropped and nothing else changes.
        if (localPlayer == null)
        {
            return;
        }
        localPlayer.SelectedObjectToLaunch = objToLaunch;
    }

    public virtual void StartGame()
    {
        Debug.Log("Prepare to Start Game!");
        // Only PrepareToLoadLevelTimer turns loading off, and only after a successful start.
        ApplicationController.Instance.EnableLoading(true);
        ApplicationController.Instance.SetLoadingState(AppLoadingState.LoadingGame);


        if (OnPrepareToLoadGameLevel != null)
        {
            OnPrepareToLoadGameLevel();
        }

        // The coroutine belongs to this MonoBehaviour, so it stops if this GameObject is
        // deactivated or destroyed during the delay.
        StartCoroutine(PrepareToLoadLevelTimer());
    }

    public virtual void Pause()
    {
        // Pausing only freezes scaled time and raises the event. State stays as it is, so defeat
        // checks still run if play objects are removed.
        Time.timeScale = 0;
        if(OnGamePaused != null)
        {
            OnGamePaused();
        }
    }

    public virtual void ReturnToGame()
    {
        Time.timeScale = normalTimeSpeed;
        if(OnReturnToGame != null)
        {
            OnReturnToGame();
        }
    }

    public virtual void EndGame()
    {
        // Ending does not change Time.timeScale or disable controllers.
        State = GameState.Ended;
        if(OnGameEnded != null)
        {
            OnGameEnded();
        }
    }

    public virtual void RestartGame()
    {
        // If the level cannot be cleared, the restart is abandoned and nothing is changed.
        if(!LevelController.Instance.ClearGameLevel())
        {
            return;
        }

        Time.timeScale = this.normalTimeSpeed;

        // DisableController resets State to NotStarted and drops the event subscriptions before
        // StartGame launches a new timer.
        DisableController();
        DisableGameControllers();
        StartGame();
    }

    public virtual void ExitToMenu()
    {
        // Time is restored before leaving, so a paused game does not carry a zero time scale into
        // the reloaded scenes.
        Time.timeScale = this.normalTimeSpeed;

        DisableAll();
        ScenesManager.Restart();
    }

    /// <summary>
    /// OnPlayerDefeat fires for any defeated player, but only the local player's defeat raises
    /// OnLocalPlayerDefeat and ends the game.
    /// </summary>
    protected virtual void Defeat(Player player)
    {
        Debug.Log("Team " + player.GetTeam().TeamClass + " is defeat!");
        player.SetState(PlayerState.Defeat);
        if (OnPlayerDefeat != null)
        {
            OnPlayerDefeat(player);
        }
        if(player.IsLocal)
        {
            Debug.Log("local player is defeat");
            if (OnLocalPlayerDefeat != null)
            {
                OnLocalPlayerDefeat();
            }

            EndGame();
        }
    }

    /// <summary>
    /// No per-player event is raised here. Only a local winner triggers OnLocalPlayerWin and
    /// EndGame.
    /// </summary>
    protected virtual void Win(Player player)
    {
        Debug.Log("Team " + player.GetTeam().TeamClass + "is win!");
        player.SetState(PlayerState.Win);
        if(player.IsLocal)
        {
            if(OnLocalPlayerWin != null)
            {
                OnLocalPlayerWin();
            }

            EndGame();
        }
    }

    public virtual void CheckObjectTeamToDefeat(PlayObject obj)
    {
        // Removals before the start or after the end are ignored, and so are removals when no
        // PlayerController exists.
        if(State != GameState.Started || PlayerController.Instance == null)
        {
            return;
        }

        // Only real star giants count. Layout objects and other types never cause a defeat.
        if (obj.IsLayout || obj.Type != PlayObjectType.StarGiant)
        {
            return;
        }

        Debug.Log("destroy physic object. object type: " + obj.Type);
        // check for defeat
        Team team = obj.team;
        Player player = PlayerController.Instance.GetPlayer(team);

        // Once a player is defeated, removing more of its giants does nothing, so Defeat and the
        // events are not repeated.
        if (player.GetState() == PlayerState.Defeat)
        {
            // the player is already defeated
            return;
        }

        List<EnergyGenerator> generatorsLeft = EnergyController.Instance.GetGeneratorsByTeam(team);

        Debug.Log("gens count left: " + generatorsLeft.Count);
        // The removed object's generator may still be in the list. For example, a team with
        // generators [A] whose giant A is removed gives a count of 1 with A's Obj == obj, so it is
        // defeated. With [A, B] it survives.
        if (generatorsLeft.Count == 0 || (generatorsLeft.Count == 1 && generatorsLeft[0].Obj == obj))
        {
            // all this team generators are destroyed or this is the last one
            Player localPlayer = PlayerController.Instance.GetLocalPlayer();
            Debug.Log("local player status before check is: " + localPlayer.GetState());
            Defeat(player);
            // Defeat runs first, so CheckWinner sees the newly defeated player when it looks for a
            // winner.
            CheckWinner();
            Debug.Log("local player status after is: " + localPlayer.GetState());
            // The camera switches to 3D on the destroyed giant only once the local player's own
            // result is decided. The cast requires obj to be a PhysicObject.
            if(localPlayer.GetState() == PlayerState.Defeat || localPlayer.GetState() == PlayerState.Win)
            {
                CameraController.Instance.Enable3DVision((PhysicObject)obj);
            }
            // Raised for the last giant of any team, not only the local player's.
            if(OnDestroyLastTeamGiant != null)
            {
                OnDestroyLastTeamGiant((PhysicObject)obj);
            }
        }
    }

    public virtual void CheckWinner()
    {
        // A null result means no winner yet, and the game continues.
        Player winner = PlayerController.Instance.CheckForWinner();

        if (winner != null)
        {
            Win(winner);
        }
    }

    protected virtual void PrepareToStartGame()
    {
        EnableGameControllers();
    }

    /// <summary>
    /// Each missing controller is skipped with ?., except UIGamePlayersController, which must exist
    /// when this runs.
    /// </summary>
    protected virtual void EnableGameControllers()
    {
        MapTouchHandler.Instance?.EnableController();

        ObjectTouchHandler.Instance?.EnableController();

        ObjectCreationController.Instance?.EnableController();

        ObjectCreationAreaController.Instance?.EnableController();

        EnergyController.Instance?.EnableController();

        OrbitController.Instance?.EnableController();

        PlayerController.Instance?.EnableController();

        StatisticController.Instance?.EnableController();

        UIGame.Instance?.EnableController();

        UIGameStatistic.Instance?.EnableController();

        ObjectsDetectorBase.Instance?.EnableController();

        ObjectSelectionDrawer.Instance?.EnableController();

        ConstellationDrawer.Instance?.EnableController();

        ConstellationHitController.Instance?.EnableController();

        UIGamePlayersController.Instance.EnableController();
    }

    /// <summary>
    /// The controllers are shut down in the same order they were enabled.
    /// </summary>
    protected virtual void DisableGameControllers()
    {
        MapTouchHandler.Instance?.DisableController();
        ObjectTouchHandler.Instance?.DisableController();

        ObjectCreationController.Instance?.DisableController();

        ObjectCreationAreaController.Instance?.DisableController();

        EnergyController.Instance?.DisableController();

        OrbitController.Instance?.DisableController();

        PlayerController.Instance?.DisableController();

        StatisticController.Instance?.DisableController();

        UIGame.Instance?.DisableController();

        UIGameStatistic.Instance?.DisableController();

        ObjectsDetectorBase.Instance?.DisableController();

        ObjectSelectionDrawer.Instance?.DisableController();

        ConstellationDrawer.Instance?.DisableController();

        ConstellationHitController.Instance?.DisableController();

        UIGamePlayersController.Instance.DisableController();
    }

    protected virtual IEnumerator PrepareToLoadLevelTimer()
    {
        float time = _startGameDelay;
        // With the default delay of 1 at 60 frames per second, this loop runs for about 60 frames.
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        // The timer stops without starting if another timer already started the game or if
        // LevelController refuses the new level. In both cases the loading screen stays on.
        if(State == GameState.Started || !LevelController.Instance.StartNewGameLevel(true))
        {
            yield break;
        }

        AIController.Instance.StartAll();

        Player player = PlayerController.Instance.GetLocalPlayer();
        CameraController.Instance?.SetPlayer(player);

        // Every started game opens in the 2D view, and view-change handlers run before State
        // becomes Started.
        SetViewMode(GameViewMode.View2D);

        // State is set before OnGameStarted, so handlers see a started game and
        // CheckObjectTeamToDefeat begins reacting to removals.
        State = GameState.Started;

        if(OnGameStarted != null)
        {
            OnGameStarted();
        }

        ApplicationController.Instance.EnableLoading(false);
        ApplicationController.Instance.SetLoadingState(AppLoadingState.NoState);

        yield return null;
    }
}
