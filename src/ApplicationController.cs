/*
 * Acts as the application-wide singleton that sets screen and background behaviour on wake. In
 * Start it switches the game's other controllers on or off in a fixed order, loads saved player
 * data, and raises OnApplicationStarted last. Other code reaches it through Instance and drives
 * menus and loading screens by calling methods that forward to static events, which fire only when
 * something is subscribed. It also stops time when a popup opens, restores it through
 * SetNormalTimeScale, and runs a coroutine that forces a garbage collection about every fifteen
 * scaled seconds.
 */
using System.Collections;
using UnityEngine;

public class ApplicationController : ControllerBase
{
    [SerializeField] LocalizedString _playerStandartName;
    [SerializeField] LocalizedString _aiStandartName;
    [SerializeField] Sprite _playerStandartIcon;
    [SerializeField] bool _testNetwork;
    [SerializeField] bool runInBackground = true;
    [SerializeField] bool enableAds = true;

    /// <summary>
    /// Build label added after Application.version in the menu's version text, giving the form "v
    /// &lt;version&gt; alpha".
    /// </summary>
    [SerializeField] string versionName = "alpha";

    /// <summary>
    /// Last state passed to SetLoadingState, read back through GetLoadingState.
    /// </summary>
    AppLoadingState _loadingState = AppLoadingState.NoState;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this object wakes and after it
    /// is destroyed.
    /// </summary>
    public static ApplicationController Instance { get; protected set;}

    public static event System.Action OnSelectSettings;
	public static event System.Action OnSelectQuestion;
	public static event System.Action OnSelectPopup;
	public static event System.Action OnApplicationStarted;
	public static event System.Action<bool> OnEnableLoading;
	public static event System.Action<AppLoadingState> OnUpdateLoadingState;

    public bool AdsIsEnable()
	{
		return enableAds;
	}

	public bool IsTestNetwork {
		get { return _testNetwork; }
	}

	public AppLoadingState GetLoadingState()
	{
		return _loadingState;
	}

	public string GetLocalPlayerName(){
		// Uses the GPSController local user's name once that user is authenticated, otherwise the
		// localized default name.
		if (GPSController.GetLocalUser().authenticated) {
			return GPSController.GetLocalUser().userName;
		}
		return this.GetPlayerStandartName ();
	}

	public string GetPlayerStandartName(){
		return _playerStandartName.GetText();
	}

	public string GetAIStandartName(){
		return _aiStandartName.GetText ();
	}

	public Sprite GetPlayerStandartIcon(){
		return _playerStandartIcon;
	}

	protected override void Awake ()
	{
        base.Awake();
        Instance = this;

		Application.runInBackground = runInBackground;
		// Autorotation is limited to the two landscape orientations, so the screen does not turn
		// to portrait.
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.orientation = ScreenOrientation.AutoRotation;

        // The collection loop starts in Awake, before Start enables the other controllers.
        StartCoroutine(DataCleanTimer());
   	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Instance = null;
	}

	protected override void ConnectToEvents ()
	{
		// Menu choices toggle the network controller only if it exists when events are connected;
		// an instance created later is not subscribed.
		if (GPSNetworkController.Instance != null) {
			MenuController.OnSelectMultiPlayer += GPSNetworkController.Instance.EnableController;
		}
		if (GPSNetworkController.Instance != null) {
			MenuController.OnSelectSinglePlayer += GPSNetworkController.Instance.DisableController;
		}
		base.ConnectToEvents ();
	}

	protected override void DisconnectFromEvents ()
	{
		if (GPSNetworkController.Instance != null) {
			MenuController.OnSelectMultiPlayer -= GPSNetworkController.Instance.EnableController;
		}
		if (GPSNetworkController.Instance != null) {
			MenuController.OnSelectSinglePlayer -= GPSNetworkController.Instance.DisableController;
		}
		base.DisconnectFromEvents ();
	}

	void Start(){
		EnableController ();

		Debug.Log ("Start APPLICATION");

        // Input, player, statistics and energy controllers begin disabled, while camera, UI,
        // physics and menu controllers begin enabled; the null-conditional calls skip any Instance
        // that is null.
        MapTouchHandler.Instance?.DisableController ();
		ObjectTouchHandler.Instance?.DisableController ();
		ObjectCreationAreaController.Instance?.DisableController ();
		PlayerController.Instance?.DisableController ();
		StatisticController.Instance?.DisableController ();

		EnergyController.Instance?.DisableController ();
		UIUsedEnergy.Instance?.DisableController ();

		CameraController.Instance?.EnableController ();

		UIPanelController.Instance?.EnableController ();
		UILoadingPanel.Instance?.EnableController ();
		UIMenu.Instance?.EnableController ();
        SoundController.Instance.EnableController();
		PhysicsController.Instance?.EnableController ();
		DistanceController.Instance?.EnableController ();

		ForceLevelController.Instance?.EnableController ();
		DamageController.Instance?.EnableController ();
		AbsorbtionController.Instance?.EnableController ();
		BlackHoleCollisionController.Instance?.EnableController ();
		MovePrediction.Instance?.EnableController ();
		OrbitsAutoLauncher.Instance?.EnableController ();
		MenuBackgroundController.Instance?.EnableController ();

		MapController.Instance?.EnableController ();
		LevelController.Instance?.EnableController ();
		CampaignController.Instance?.EnableController ();
		MenuController.Instance?.EnableController ();
		UIShop.Instance?.EnableController ();
		UILevel.Instance?.EnableController ();

		SkinController.Instance?.EnableController ();
		PopupMessageControllerBase.Instance?.EnableController ();

		CampaignController.Instance?.UpdateLocalPlayerCampaignsProgress(false);
		// Saved data is loaded before the next lines read its ShowAD and campaign values.
		LocalPlayerData.Load();

		// The saved ShowAD value replaces the inspector setting, and it alone decides whether
		// AdsController is enabled below.
		enableAds = LocalPlayerData.ShowAD;
		CampaignController.Instance?.LoadCampaignsProgress(LocalPlayerData.GetCampaigns());

        FXController.Instance?.EnableController();
        GameSettingsController.Instance?.EnableController();

        if (enableAds)
		{
           AdsController.Instance?.EnableController();
        }

        GPSController.Instance?.EnableController();

		// _testNetwork makes NetworkHandlerTEST run in place of GPSNetworkController; only one of
		// the two is enabled.
		if (!IsTestNetwork) {
			GPSNetworkController.Instance?.EnableController();
		} else {
			NetworkHandlerTEST.Instance?.EnableController();
		}

		AchievementController.Instance?.EnableController();
        PurchaseController.Instance?.EnableController();

		UIRateAppShower.Instance?.EnableController ();

		UIMenu.Instance.txt_version.text = "v " + Application.version + " " + versionName;

		// Raised after all the controllers above have been switched, so listeners can rely on them
		// being set up.
		if (OnApplicationStarted != null) {
			OnApplicationStarted ();
		}
	}

	public void EnableLoading(bool enable){
		// This event forwarder, like the others below, does nothing when no listener is attached.
		if (OnEnableLoading == null) {
			return;
		}
		OnEnableLoading (enable);
	}

	public void SetLoadingState(AppLoadingState state)
	{
		// The state is stored even when there are no listeners, so GetLoadingState stays current.
		_loadingState = state;
		if (OnUpdateLoadingState == null) {
			return;
		}
		OnUpdateLoadingState (state);
	}

	public void OpenSettings()
	{
		if (OnSelectSettings == null) {
			return;
		}
		OnSelectSettings ();
	}

	public void OpenQuestion()
	{
		if (OnSelectQuestion == null) {
			return;
		}
		OnSelectQuestion ();
	}

	public void OpenPopup()
	{
		if (OnSelectPopup != null) {
			OnSelectPopup ();
		}
		// Stops scaled time even when no popup listener exists; SetNormalTimeScale undoes this.
		Time.timeScale = 0;
	}

	public void EnableAds(bool enable)
	{
		enableAds = enable;
	}

	public void SetNormalTimeScale()
	{
		// Restores the game controller's normal speed, or 1 when there is no game controller.
		Time.timeScale = (GameControllerBase.Instance != null ? GameControllerBase.Instance.GetNormalTimeSpeed () : 1f);
	}

	public void Exit(){
		Application.Quit ();
	}

	IEnumerator DataCleanTimer()
	{
		// Time.deltaTime is scaled by Time.timeScale, so this countdown stops while OpenPopup
		// holds time at 0 and runs faster at higher game speeds.
		float time = 15;
		while (true)
        {
			if (time <= 0)
			{
				time = 15;

				long totalMemory = System.GC.GetTotalMemory(false);
				Debug.Log("totalMemory: " + totalMemory);
				// Collects, then blocks the frame until the pending finalizers have run.
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}
            time -= Time.deltaTime;

            yield return null;
		}
	}
}
