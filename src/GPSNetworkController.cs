/*
 * Synchronises a real-time multiplayer match over Google Play Games, with one participant acting
 * as host and owning the simulation. The host is the connected participant whose ParticipantId no
 * other participant's id sorts below. It is recomputed whenever peers join or leave, and it
 * switches damage, splitting and space limits on the host only. Level loading registers message
 * handlers and subscribes to gameplay events, and CleanData undoes both. Locally spawned objects
 * get a net id from the host, are broadcast to everyone, and are kept in step by a periodic
 * position and mass resend. Incoming bytes are routed through _handlers by the short action id at
 * the start of each message.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using GooglePlayGames;
using Network;

public class GPSNetworkController : ControllerBase, RealTimeMultiplayerListener
{
	/// <summary>
	/// Signature of every incoming-message handler; each one receives the decoded message text
	/// together with the sender's participant id.
	/// </summary>
	public delegate void NetMessageHandler (NetMessage msg);

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only if it still points at this component, so a later
	/// instance that has replaced it is left in place.
	/// </summary>
	public static GPSNetworkController Instance { get; private set; }

	private string mParticipantId;

	public bool enableConstellations { get; set; }

	public NetworkGameType GameType {
		get => _gameType;
		private set => _gameType = value;
	}

	/// <summary>
	/// Maps a message action id to the method that decodes it; it is filled per level by
	/// RegisterMessageHandlers and replaced by an empty map when handlers are unregistered.
	/// </summary>
	protected Dictionary<short, NetMessageHandler> _handlers = new Dictionary<short, NetMessageHandler> ();

	/// <summary>
	/// Keyed by a creator's participant id followed by the object's hash code, so the host's
	/// broadcast of a new object can be matched back to the object that its creator already has,
	/// instead of spawning a duplicate.
	/// </summary>
	private Dictionary<string, PhysicObject> _objectsTemporaryData = new Dictionary<string, PhysicObject> ();
	/// <summary>
	/// Net id to object for every object that is shared across the room; the host assigns the ids
	/// and each client mirrors the map from the host's create messages.
	/// </summary>
	private Dictionary<uint, PhysicObject> _networkObjects = new Dictionary<uint, PhysicObject> ();
	private bool isHost;
	/// <summary>
	/// Seconds between the host's full resends of every networked object's position and mass.
	/// </summary>
	[SerializeField] private float updatePositionFrequency = 3f;
	/// <summary>
	/// Minimum seconds between event-driven mass messages; mass changes arriving inside the window
	/// are dropped and are only caught up by the periodic resend.
	/// </summary>
	[SerializeField] private float updateMassFrequency = 0.3f;
	private bool gameIsStarted;
	private float _updatePosCurTime;
	private float _updateMassCurTime;

	public static event Action OnParticipantLeftRoom;
	public static event Action OnLeaveRoom;
	public static event Action OnDisconnectedFromQuickGame;

	/// <summary>
	/// Last net id that was handed out; it is incremented before use and then skips taken ids, so
	/// ids assigned here start at 2 and 0 can mean "no id".
	/// </summary>
	private uint objectNetId = 1;
	private NetworkGameType _gameType = NetworkGameType.QuickGame;

	[SerializeField] private List<NetGameVariant> _gameVariants = new List<NetGameVariant> ();

	/// <summary>
	/// Picks the variant that matches the current maxPlayers and mapSize and falls back to the
	/// variant with Id 1; it returns null if neither exists.
	/// </summary>
	public NetGameVariant GetSelectedGameVariant()
	{
		var gameVariant = GetGameVariant(maxPlayers, mapSize);
		return gameVariant ?? GetGameVariant(1);
	}

	public List<NetGameVariant> GetGameVariants () {
		return _gameVariants;
	}

	public NetGameVariant GetGameVariant (uint id) {
		foreach (var v in _gameVariants) {
			if (v.Id == id)
				return v;
		}

		return null;
	}

	public NetGameVariant GetGameVariant (uint players, string mapSize) {
		foreach (var v in _gameVariants) {
			if (v.Players == players && v.MapSize == mapSize)
				return v;
		}

		return null;
	}

	public List<Participant> GetParticipants () {
		return PlayGamesPlatform.Instance?.RealTime?.GetConnectedParticipants ();
	}

	public Participant GetSelf () {
		return PlayGamesPlatform.Instance.RealTime?.GetSelf ();
	}

	/// <summary>
	/// Matches by display name and returns the first hit, so two participants with the same name
	/// cannot be told apart here.
	/// </summary>
	public Participant GetParticipantByName (string pName) {
		if (GetParticipants () == null)
			return null;

		foreach (var p in GetParticipants ()) {
			if (p.DisplayName == pName)
				return p;
		}

		return null;
	}

	/// <summary>
	/// A name that matches no connected participant counts as Offline, the same as a participant
	/// who has left the room.
	/// </summary>
	public PlayerNetworkState GetPlayerNetworkState (string pName) {
		var p = GetParticipantByName (pName);

		if (p == null || !p.IsConnectedToRoom) {
			return PlayerNetworkState.Offline;
		}

		return PlayerNetworkState.Online;
	}

	public PlayerNetworkState GetPlayerNetworkState (Participant p) {
		if (p == null || !p.IsConnectedToRoom) {
			return PlayerNetworkState.Offline;
		}

		return PlayerNetworkState.Online;
	}

	public bool IsConnectedToRoom () {
		return PlayGamesPlatform.Instance.RealTime.IsRoomConnected ();
	}

	public bool IsHost {
		get => isHost;
	}

	/// <summary>
	/// Returns 0 for a null object or one without a NetIdentifier, which is why the kill and damage
	/// messages can carry 0 for a missing party.
	/// </summary>
	public uint GetObjectNetId(PlayObject obj)
	{
		if (obj == null)
			return 0;

		var id = obj.GetComponent<NetIdentifier>();
		return id != null ? id.Id : 0;
	}

	public string GetParticipantId () {
		// Falls back to the literal string "null", the same sentinel that the send methods use to
		// mean "broadcast to all".
		return PlayGamesPlatform.Instance.RealTime.GetSelf ()?.ParticipantId ?? "null";
	}

	protected override void Awake () {
		base.Awake ();
		Instance = this;
	}

	protected override void OnDestroy () {
		base.OnDestroy ();

		if (Instance == this)
			Instance = null;
	}

	public override void EnableController () {
		base.EnableController ();
	}

	/// <summary>
	/// Game data is torn down only if a level was prepared, because CleanData unsubscribes from
	/// events that were only subscribed by OnPrepareToLoadGameLevel.
	/// </summary>
	public override void DisableController () {
		if (gameIsStarted)
			CleanData ();

		base.DisableController ();
	}

	protected override void ConnectToEvents () {
		GameControllerBase.OnPrepareToLoadGameLevel += OnPrepareToLoadGameLevel;
		GameControllerBase.OnGameStarted += OnGameStarted;
		GameControllerBase.OnGameEnded += OnGameEnded;

		base.ConnectToEvents ();
	}

	protected override void DisconnectFromEvents () {
		GameControllerBase.OnPrepareToLoadGameLevel -= OnPrepareToLoadGameLevel;
		GameControllerBase.OnGameStarted -= OnGameStarted;
		GameControllerBase.OnGameEnded -= OnGameEnded;

		base.DisconnectFromEvents ();
	}

	private Participant GetHost () {
		foreach (var p in GetParticipants ()) {
			if (CheckToHost (p))
				return p;
		}

		return null;
	}

	private string GetHostId () {
		var host = GetHost ();
		return host != null ? host.ParticipantId : "null";
	}

	/// <summary>
	/// True when no participant's id compares lower than our own, so with ids "a" and "b" the
	/// device whose id is "a" becomes host; our own entry compares equal and does not disqualify
	/// us.
	/// </summary>
	private bool CheckToHost () {
		if (!IsConnectedToRoom ())
			return false;

		foreach (var p in GetParticipants ()) {
			if (p.ParticipantId.CompareTo (GetParticipantId ()) < 0)
				return false;
		}

		return true;
	}

	/// <summary>
	/// Same lowest-id rule as above, applied to any participant; GetHost uses it so that clients
	/// can address the host directly.
	/// </summary>
	private bool CheckToHost (Participant participant) {
		if (!IsConnectedToRoom ())
			return false;

		foreach (var p in GetParticipants ()) {
			if (p.ParticipantId.CompareTo (participant.ParticipantId) < 0)
				return false;
		}

		return true;
	}

	/// <summary>
	/// Called on connect and on every peer change, so that when the host leaves, the next-lowest id
	/// takes over the authoritative role.
	/// </summary>
	private void UpdateHostState () {
		isHost = CheckToHost ();
		Debug.Log ("is host? - " + isHost);

		UpdateGameFunctional ();
	}

	/// <summary>
	/// Gives gameplay authority to the host only: auto-destroy at zero mass, splitting, damage,
	/// absorption damage, energy per kill and the space limit; clients get positional lerp
	/// correction instead.
	/// </summary>
	private void UpdateGameFunctional () {
		DamageController.Instance.SetAutoDestroyAtNullMass (isHost);

		ConstellationDrawer.Instance?.EnableAutoUpdateData (isHost);

		PhysicsController.Instance.EnableSpaceLimit = isHost;
		PhysicsController.Instance.PositionLerpCorrection = !isHost;

		DamageController.Instance?.EnableSplitObjects (isHost);
		DamageController.Instance?.EnableDamage (isHost);
		AbsorbtionController.Instance?.EnableAbsorbtionDamage (isHost);
		EnergyController.Instance?.Enable_GetEnergyByKill (IsHost);
	}

	/// <summary>
	/// Null handlers are ignored and the first handler registered for an id wins, so a later
	/// registration for the same id is silently dropped.
	/// </summary>
	private void RegisterMessageHandler (Int16 msgId, NetMessageHandler handler) {
		if (handler == null || _handlers.ContainsKey (msgId))
			return;

		_handlers.Add (msgId, handler);
	}
	
	public void ShowCurrentGameVariant () {
		// 0 is shown when the standard variant is in use, since that path creates rooms with
		// variant 0.
		uint variantId = 0;
		if (!standartVariant)
			variantId = GetSelectedGameVariant ().Id;
		
		UIMultiplayer.Instance.txt_gameVariant.text = "game variant: " + variantId;
	}

	private void CancelCreateQuickGame () {
		Debug.Log ("CancelCreateQuickGame");
		// Clearing this stops OnRoomConnected from retrying a failed quick game after the user
		// cancelled.
		canCreateOrJoinRoom = false;
		if (GetSelf () != null && GetSelf ().IsConnectedToRoom)
			PlayGamesPlatform.Instance?.RealTime.LeaveRoom ();
		
		ApplicationController.Instance.EnableLoading (false);
	}

	public void CreateQuickGame () {
		GameType = NetworkGameType.QuickGame;

		canCreateOrJoinRoom = true;

		ApplicationController.Instance.SetLoadingState (AppLoadingState.M_CreatingQuickGame);
		ApplicationController.Instance.EnableLoading (true);
		UILoadingPanel.Instance.ActivateCancelButton (CancelCreateQuickGame, true);

		// Resets the last-seen progress so that the next report is logged unless it happens to
		// equal 999.
		roomSetupProgress = 999;

		var gameVariant = GetSelectedGameVariant ();
		// With MIN_PLAYERS 2 and maxPlayers 4, the request asks for 1 to 3 opponents under the
		// selected variant's id.
		var minOpponents = MIN_PLAYERS - 1;
		var maxOpponents = maxPlayers - 1;

		// The standard variant always asks for exactly one opponent with variant 0, ignoring
		// maxPlayers and mapSize.
		if (!standartVariant)
			PlayGamesPlatform.Instance?.RealTime.CreateQuickGame (minOpponents, maxOpponents, gameVariant.Id, this);
		else
			PlayGamesPlatform.Instance?.RealTime.CreateQuickGame (1, 1, 0, this);
	}

	private bool canCreateOrJoinRoom = true;
	private float roomSetupProgress;

	[Range (2, 4)]
	public uint maxPlayers = 2;
	public string mapSize = "Small";

	private static uint MIN_PLAYERS = 2;

	public bool standartVariant = false;

	public void CreateWithInvitationScreen () {
		roomSetupProgress = 999;

		var gameVariant = GetSelectedGameVariant ();
		var minOpponents = MIN_PLAYERS - 1;
		var maxOpponents = maxPlayers - 1;

		if (!standartVariant)
			PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen (minOpponents, maxOpponents, gameVariant.Id, this);
		else
			PlayGamesPlatform.Instance?.RealTime.CreateWithInvitationScreen (1, 1, 0, this);
	}

	private void RegisterMessageHandlers () {
		// Clearing first lets this run on every level load without RegisterMessageHandler
		// rejecting the ids as duplicates.
		UnRegisterMessageHandlers ();

		RegisterMessageHandler ((short)NetworkHandlerTEST.RPC.Client_CreatePlayObject, Receive_Client_CreateObject);
		RegisterMessageHandler ((short)NetworkHandlerTEST.RPC.Client_ObjectIsNull, Receive_Client_ObjectIsNull);
		RegisterMessageHandler ((short)NetworkHandlerTEST.RPC.Client_GetConstellations, Receive_Client_GetConstellations);

		RegisterMessageHandler ((short)NetworkHandlerTEST.RPC.Host_CreatePlayObject, Receive_Host_CreateObject);
		RegisterMessageHandler ((short)NetworkHandlerTEST.RPC.Host_KillObject, Receive_Host_KillObject);
		RegisterMessageHandler ((short)NetworkHandlerTEST.RPC.Host_UpdateObjectMass, Receive_Host_UpdateObjectMass);
		RegisterMessageHandler ((short)NetworkHandlerTEST.RPC.Host_UpdateObjectPosition, Receive_Host_UpdateObjectPosition);
		RegisterMessageHandler ((short)NetworkHandlerTEST.RPC.Host_UpdateConstellations, Receive_Host_UpdateConstellations);
		RegisterMessageHandler ((short)NetworkHandlerTEST.RPC.Host_RemoveObject, Receive_Host_RemoveObject);
		RegisterMessageHandler ((short)NetworkHandlerTEST.RPC.Host_GetDamage, Receive_Host_GetDamage);
		RegisterMessageHandler ((short)NetworkHandlerTEST.RPC.Host_GetEnergy, Receive_Host_GetEnergy);
	}

	public void StartGame () {
		Debug.Log ("Prepare to starting game...");

		// The map size and player cap come from the selected variant and not from the room, so
		// every device needs the same selection to build the same level.
		var mapSizeData = MapController.Instance.GetMapSize (GetSelectedGameVariant().MapSize);
		Debug.Log ("mapSizeData: " + mapSizeData);
		mapSizeData.SetMaxPlayers ((int)GetSelectedGameVariant().Players);

		var players = new List<Player> ();
		Debug.Log ("players count: " + players.Count);

		var participants = GetParticipants ();

		// Participants are sorted before the players are built so that the player list does not
		// depend on the order in which the platform returned the participants.
		participants.Sort ();
		for (var i = 0; i < participants.Count; i++) {
			var participant = participants [i];

			// Exactly one player per device should be marked local, the one whose participant id
			// is our own.
			var isLocal = participant.ParticipantId == GetParticipantId ();
			var newPlayer = new Player (PlayerControlType.Human, isLocal, PlayerState.WaitForPlay);
			Debug.Log ("create new player. is local: " + isLocal);

			newPlayer.Name = participant.DisplayName;
			Debug.Log ("p.DisplayName: " + participant.DisplayName);
			players.Add (newPlayer);
		}

		var level = LevelController.Instance.NewNetworkGameLevel (players, mapSizeData);
		Debug.Log ("level: " + level);

		GameControllerBase.Instance?.StartGame ();
	}

	public void UnRegisterMessageHandlers () {
		_handlers = new Dictionary<short, NetMessageHandler> ();
	}

	public void OnRoomSetupProgress (float progress) {
		// Progress is logged only when it changes, but the waiting-room UI is requested on every
		// report.
		if (roomSetupProgress != progress) {
			roomSetupProgress = progress;
			UIMultiplayer.Instance.AddDebug ("OnRoomSetupProgress: " + roomSetupProgress);
		}

		PlayGamesPlatform.Instance.RealTime.ShowWaitingRoomUI ();
	}

	public void OnRoomConnected (bool success) {
		// On success the host role is settled before StartGame, so UpdateGameFunctional has
		// already configured the controllers when the level is built.
		if (success) {
			canCreateOrJoinRoom = false;

			ApplicationController.Instance.EnableLoading (false);

			UpdateHostState ();
			StartGame ();
		}
		else {
			// A failed connection restarts matchmaking until the user cancels or a connection
			// succeeds.
			if (canCreateOrJoinRoom)
				CreateQuickGame ();
		}
	}

	public void OnLeftRoom () {
		canCreateOrJoinRoom = false;
		
		OnLeaveRoom?.Invoke ();
		// Leaving during a match raises the disconnect event for quick games only; leaving before
		// a match returns to the multiplayer menu.
		if (gameIsStarted) {
			switch (GameType) {
				case NetworkGameType.QuickGame:
					OnDisconnectedFromQuickGame?.Invoke ();
					break;
			}
		}
		else {
			MenuController.Instance?.SelectMultiPlayerMenu ();
		}
	}

	public void OnParticipantLeft (Participant participant) {
		UpdateHostState ();
		OnParticipantLeftRoom?.Invoke ();
	}

	public void OnPeersConnected (string[] participantIds) {
		UpdateHostState ();
	}

	public void OnPeersDisconnected (string[] participantIds) {
		UpdateHostState ();
	}

	private void OnPrepareToLoadGameLevel () {
		Debug.Log ("Network: OnPrepareToLoadGameLevel...");

		// Handlers and event subscriptions are set up here, before the level loads, so objects
		// created while it loads are already announced.
		RegisterMessageHandlers ();
		PlayObject.OnNewPlayObjectCreated += OnNewPlayObjectCreated;
		ObjectLauncher.OnLaunchNewObject += OnLaunchNewObject;
		PlayObject.OnPlayObjectDestroyed += OnPlayObjectDestroyed;
		// Removal is routed through the same handler as destruction, so both clean temporary data
		// and, on the host, broadcast a remove.
		PlayObject.OnPlayObjectRemoved += OnPlayObjectDestroyed;
		PhysicObject.OnKilled += OnPlayObjectKilled;
		PhysicBody.OnMassChanged += OnUpdateBodyMass;
		ConstellationDrawer.OnUpdateConstellations += OnUpdateConstellations;
		PhysicObject.OnGetDamage += OnGetDamage;

		EnergyController.Instance.OnGetEnergyByKilledObject += OnGetEnergy;

		gameIsStarted = true;
	}

	private void OnGameStarted () {
	}

	private void OnGameEnded () {
	}

	private void CleanData () {
		// Cleared first so that UpdateMe stops sending corrections while the maps below are
		// replaced.
		gameIsStarted = false;

		PlayObject.OnNewPlayObjectCreated -= OnNewPlayObjectCreated;
		ObjectLauncher.OnLaunchNewObject -= OnLaunchNewObject;
		PlayObject.OnPlayObjectDestroyed -= OnPlayObjectDestroyed;
		PlayObject.OnPlayObjectRemoved -= OnPlayObjectDestroyed;
		PhysicBody.OnMassChanged -= OnUpdateBodyMass;
		ConstellationDrawer.OnUpdateConstellations -= OnUpdateConstellations;
		PhysicObject.OnKilled -= OnPlayObjectKilled;
		PhysicObject.OnGetDamage -= OnGetDamage;

		EnergyController.Instance.OnGetEnergyByKilledObject -= OnGetEnergy;

		UnRegisterMessageHandlers ();
		_networkObjects = new Dictionary<uint, PhysicObject> ();
		_objectsTemporaryData = new Dictionary<string, PhysicObject> ();

		// Also leaves the room if we are still connected, so disabling the controller during a
		// match ends the network session.
		CancelCreateQuickGame ();
	}

	private void OnUpdateBodyMass (PhysicBody body) {
		if (!isHost)
			return;

		// If a mass message went out within the last updateMassFrequency seconds, this one is
		// skipped; for example, a send at t=0 blocks the changes at t=0.1 and t=0.2, and the next
		// is accepted from t=0.3.
		if (_updateMassCurTime > 0 || body == null)
			return;

		var netIdentifier = body.gameObject.GetComponent<NetIdentifier> ();
		if (netIdentifier == null)
			return;

		_updateMassCurTime = updateMassFrequency;

		Send_Host_UpdateObjectMass (body.Obj, netIdentifier.Id);
	}

	private void OnPlayObjectDestroyed (PlayObject obj) {
		if (obj == null)
			return;

		// Temporary keys embed the creator's participant id, so every participant's possible key
		// is tried when removing the entry.
		foreach (var p in GetParticipants()) {
			var key = p.ParticipantId + obj.GetHashCode ();
			if (_objectsTemporaryData.ContainsKey (key))
				_objectsTemporaryData.Remove (key);
		}

		if (!isHost)
			return;

		var netIdentifier = obj.gameObject.GetComponent<NetIdentifier> ();
		if (netIdentifier == null)
			return;

		// Only objects the host still tracks are announced as removed, so an object already
		// reported as killed is not removed a second time.
		if (_networkObjects.ContainsKey (netIdentifier.Id)) {
			_networkObjects.Remove (netIdentifier.Id);
		}
		else
			return;

		Send_Host_RemoveObject (netIdentifier.Id);
	}

	private void OnPlayObjectKilled (PhysicObject killer, PhysicObject obj, ObjectKillType killType) {
		if (!isHost)
			return;

		// Both ids fall back to 0 when the object has no NetIdentifier; an untracked victim sends
		// nothing.
		var netId = GetObjectNetId (obj);
		var killerNetId = GetObjectNetId (killer);
		
		if (_networkObjects.ContainsKey (netId)) {
			_networkObjects.Remove (netId);
		}
		else
			return;
		
		
		Send_Host_KillObject (netId, killerNetId, killType);
	}

	private void OnLaunchNewObject (PhysicObject obj) {
		var netIdentifier = obj.gameObject.GetComponent<NetIdentifier> ();
		// An object that already has a NetIdentifier came from the network, so it is not announced
		// back.
		if (netIdentifier != null)
			return;

		Debug.Log ("Network: OnLaunchNewObject");

		// Key under which the host's create message will later be matched back to this exact
		// object.
		var localObjId = GetParticipantId () + obj.GetHashCode ();

		if (!_objectsTemporaryData.ContainsKey (localObjId))
			_objectsTemporaryData.Add (localObjId, obj);

		// The host registers the object immediately, while a client only asks the host and
		// receives the net id later through Receive_Host_CreateObject.
		if (isHost) {
			objectNetId++;
			while (_networkObjects.ContainsKey (objectNetId))
				objectNetId++;

			netIdentifier = obj.gameObject.AddComponent<NetIdentifier> ();
			netIdentifier.SetId (objectNetId);
			_networkObjects.Add (objectNetId, obj);

			Send_Host_CreateObject (obj, localObjId, netIdentifier.Id);
		}
		else {
			Send_Client_CreateObject (obj, localObjId);
		}
	}


	/// <summary>
	/// Host-only counterpart of OnLaunchNewObject for objects that appear without being launched;
	/// it follows the same id assignment and broadcast.
	/// </summary>
	private void OnNewPlayObjectCreated (PlayObject obj) {
		if (!isHost)
			return;

		var netIdentifier = obj.gameObject.GetComponent<NetIdentifier> ();
		if (netIdentifier != null)
			return;

		Debug.Log ("Network: OnNewPlayObjectCreated");

		var localObjId = GetParticipantId () + obj.GetHashCode ();

		if (!_objectsTemporaryData.ContainsKey (localObjId))
			_objectsTemporaryData.Add (localObjId, obj as PhysicObject);

		objectNetId++;
		while (_networkObjects.ContainsKey (objectNetId))
			objectNetId++;

		netIdentifier = obj.gameObject.AddComponent<NetIdentifier> ();
		netIdentifier.SetId (objectNetId);

		Send_Host_CreateObject (obj as PhysicObject, localObjId, netIdentifier.Id);

		_networkObjects.Add (objectNetId, obj as PhysicObject);
	}

	private void OnUpdateConstellations () {
		if (!isHost || ConstellationDrawer.Instance == null)
			return;

		Send_Host_UpdateConstellations ();
	}

	private void OnGetDamage (DamageData data) {
		if (!isHost)
			return;

		Send_Host_GetDamage (data);
	}

	private void OnGetEnergy (PhysicObject killer, PhysicObject obj, int energy) {
		if (!isHost || obj == null)
			return;

		// Sends the killer's team class and not an object id, so each client can decide locally
		// whether the reward was its own.
		Send_Host_GetEnergy (killer.team.TeamClass, obj.transform.position, energy);
	}

	public void OnRealTimeMessageReceived (bool isReliable, string senderId, byte[] data) {
		// Messages are built as text and sent as bytes, so they are decoded back to a string; the
		// reader takes the short action id from the front.
		var stringData = System.Text.Encoding.ASCII.GetString (data);
		var reader = new NetReader (true, 0);
		var actionId = reader.ReadShort (stringData);

		if (!_handlers.ContainsKey (actionId)) {
			Debug.Log ("unknown message id: " + actionId);
			return;
		}

		// The handler receives the whole string and re-reads it with its own NetReader, so its
		// field order must match the order written by the matching Send method.
		_handlers [actionId]?.Invoke (new NetMessage (stringData, senderId));
	}

	public override void UpdateMe () {
		base.UpdateMe ();

		if (!IsEnabled)
			return;

		if (!gameIsStarted)
			return;

		// Only the host drives corrections; with the default 3 seconds, every networked object's
		// position and mass are resent every 3 seconds of frame time.
		if (isHost) {
			if (_updatePosCurTime <= 0) {
				_updatePosCurTime = updatePositionFrequency;
				CorrectObjectsPosition ();
				CorrectObjectsMass ();
			}

			_updatePosCurTime -= Time.deltaTime;
			_updateMassCurTime -= Time.deltaTime;
			// Clamped at 0 so that a long idle period does not leave a large negative value
			// behind.
			if (_updateMassCurTime < 0f)
				_updateMassCurTime = 0f;
		}
	}

	private void CorrectObjectsPosition () {
		foreach (var v in _networkObjects) {
			if (v.Value != null) {
				Send_Host_UpdateObjectPosition (v.Value, v.Key);
			}
			else {
				// An entry whose Unity object has been destroyed compares to null and is announced
				// as removed instead of being updated.
				Send_Host_RemoveObject (v.Key);
			}
		}
	}

	private void CorrectObjectsMass () {
		foreach (var v in _networkObjects) {
			if (v.Value != null) {
				Send_Host_UpdateObjectMass (v.Value, v.Key);
			}
		}
	}

	/// <summary>
	/// HOST
	/// </summary>
	private void Send_Host_CreateObject (PhysicObject obj, string localId, uint netId,
		string senderId = "null") {
		// Wire order: local id, net id, type, team class, mass, position, acting force, acting
		// move; Receive_Host_CreateObject reads the fields in this order.
		var writer = new NetWriter ();
		writer.StartMessage ((short)NetworkHandlerTEST.RPC.Host_CreatePlayObject);

		writer.Write (localId);
		writer.Write (netId);
		writer.Write ((short) obj.Type);
		writer.Write ((short) obj.team.TeamClass);
		writer.Write (obj.Body.Mass);
		writer.Write (obj.Body.transform.position);
		writer.Write (obj.Body.ActingForce);
		writer.Write (obj.Body.ActingMove);

		writer.EndMessage ();

		Debug.Log ("Send_Host_CreateObject MESSAGE: " + writer.GetData);

		// The "null" sentinel broadcasts to the whole room; any other value targets that one
		// participant.
		if (senderId == "null")
			PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, writer.GetBytesData);
		else
			PlayGamesPlatform.Instance.RealTime.SendMessage (true, senderId, writer.GetBytesData);
	}

	private void Send_Host_KillObject (uint netId, uint destroyer_NetId, ObjectKillType killType, string senderId = "null") {
		var writer = new NetWriter ();
		writer.StartMessage ((short)NetworkHandlerTEST.RPC.Host_KillObject);

		writer.Write (netId);
		writer.Write (destroyer_NetId);
		// The kill type is written as an int and converted back with PhysicObject.GetKillType on
		// the client.
		writer.Write ((Int32) killType);

		writer.EndMessage ();

		Debug.Log ("Send_Host_KillObject MESSAGE: " + writer.GetData);
		if (senderId == "null")
			PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, writer.GetBytesData);
		else
			PlayGamesPlatform.Instance.RealTime.SendMessage (true, senderId, writer.GetBytesData);
	}

	private void Send_Host_RemoveObject (uint netId, string senderId = "null") {
		var writer = new NetWriter ();
		writer.StartMessage ((short)NetworkHandlerTEST.RPC.Host_RemoveObject);

		writer.Write (netId);

		writer.EndMessage ();

		Debug.Log ("Send_Host_RemoveObject MESSAGE: " + writer.GetData);

		if (senderId == "null")
			PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, writer.GetBytesData);
		else
			PlayGamesPlatform.Instance.RealTime.SendMessage (true, senderId, writer.GetBytesData);
	}

	private void Send_Host_UpdateObjectPosition (PhysicObject obj, uint netId) {
		var writer = new NetWriter ();
		writer.StartMessage ((short)NetworkHandlerTEST.RPC.Host_UpdateObjectPosition);

		writer.Write (netId);
		writer.Write (obj.transform.position);
		writer.Write (obj.Body.ActingForce);
		writer.Write (obj.Body.ActingMove);
		
		writer.EndMessage ();

		PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, writer.GetBytesData);
	}

	private void Send_Host_UpdateObjectMass (PhysicObject obj, uint netId) {
		var writer = new NetWriter ();
		writer.StartMessage ((short)NetworkHandlerTEST.RPC.Host_UpdateObjectMass);

		writer.Write (netId);
		writer.Write (obj.Body.Mass);

		writer.EndMessage ();

		PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, writer.GetBytesData);
	}

	private void Send_Host_UpdateConstellations () {
		var writer = new NetWriter ();
		writer.StartMessage ((short)NetworkHandlerTEST.RPC.Host_UpdateConstellations);

		// Two parallel lists keep each connector aligned with its connected object by index.
		var connectors_netIds = new List<uint>();
		var connectedObjects_netIds = new List<uint>();
		
		foreach (var unitData in ConstellationDrawer.Instance.GetUnitsData ()) {
			var connectorUnitData = unitData.Value;

			var netId_connector = connectorUnitData.connector?.GetComponent<NetIdentifier>();
			var netId_objectToConnect = connectorUnitData.objectToConnect?.GetComponent<NetIdentifier>();
			
			// A side without a NetIdentifier is sent as 0.
			var id_connector = netId_connector != null ? netId_connector.Id : 0;
			var id_connectedObject = netId_objectToConnect != null ? netId_objectToConnect.Id : 0;
			
			Debug.Log("Send_Host_UpdateConstellations: netId_connector - " + id_connector + "; netId_objectToConnect - " + id_connectedObject + ";");

			connectors_netIds.Add(id_connector);
			connectedObjects_netIds.Add(id_connectedObject);
		}

		// The count comes first because the client loops that many times, reading two uints per
		// pair.
		writer.Write(connectors_netIds.Count);
		if (connectors_netIds.Count > 0) {
			for (int i = 0; i < connectors_netIds.Count; i++) {
				writer.Write(connectors_netIds[i]);
				writer.Write(connectedObjects_netIds[i]);
			}
		}

		writer.EndMessage ();

		PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, writer.GetBytesData);
	}

	private void Send_Host_GetDamage (DamageData data) {
		var sender_netId = data.sender.GetComponent<NetIdentifier>();
		var receiver_netId = data.receiver.GetComponent<NetIdentifier> ();
		uint netId_sender = sender_netId ? sender_netId.Id: 0;
		uint netId_receiver = receiver_netId ? receiver_netId.Id: 0;

		var receiverPos = data.receiver.transform.position;
		// Damage is truncated to an int, so 12.9 is sent as 12.
		var damage = (int)data.totalDamage;

		var writer = new NetWriter ();
		writer.StartMessage ((short)NetworkHandlerTEST.RPC.Host_GetDamage);

		writer.Write (netId_sender);
		writer.Write (netId_receiver);
		writer.Write (receiverPos);
		writer.Write (damage);

		writer.EndMessage ();

		PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, writer.GetBytesData);
	}

	private void Send_Host_GetEnergy (TeamClass killerTeam, Vector3 pos, int energy) {
		var writer = new NetWriter ();
		writer.StartMessage ((short)NetworkHandlerTEST.RPC.Host_GetEnergy);

		writer.Write ((int) killerTeam);
		writer.Write (pos);
		writer.Write (energy);

		writer.EndMessage ();

		PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, writer.GetBytesData);
	}


	/// <summary>
	/// CLIENT
	/// </summary>
	private void Send_Client_CreateObject (PhysicObject obj, string localId) {
		// Same layout as the host's create message minus the net id, which only the host can
		// assign.
		var writer = new NetWriter ();
		writer.StartMessage ((short)NetworkHandlerTEST.RPC.Client_CreatePlayObject);

		writer.Write (localId);
		writer.Write ((short) obj.Type);
		writer.Write ((short) obj.team.TeamClass);
		writer.Write (obj.Body.Mass);
		writer.Write (obj.Body.transform.position);
		writer.Write (obj.Body.ActingForce);
		writer.Write (obj.Body.ActingMove);

		writer.EndMessage ();

		// Client requests go only to the host, whose id GetHostId finds by the lowest-id rule.
		PlayGamesPlatform.Instance.RealTime.SendMessage (true, GetHostId (), writer.GetBytesData);
	}

	private void Send_Client_ObjectIsNull (uint netId) {
		var writer = new NetWriter ();
		writer.StartMessage ((short)NetworkHandlerTEST.RPC.Client_ObjectIsNull);
		
		writer.Write (netId);
		
		writer.EndMessage ();

		PlayGamesPlatform.Instance.RealTime.SendMessage (true, GetHostId (), writer.GetBytesData);
	}

	private void Send_Client_GetConstellations () {
		var writer = new NetWriter ();
		writer.StartMessage ((short)NetworkHandlerTEST.RPC.Client_GetConstellations);

		writer.EndMessage ();

		PlayGamesPlatform.Instance.RealTime.SendMessage (true, GetHostId (), writer.GetBytesData);
	}

	private void Send_RemovePlayerFromRoom () {
	}

	private void Send_UpdateLevelSlots () {
	}

	/// <summary>
	/// HOST
	/// </summary>
	private void Receive_Host_CreateObject (NetMessage message) {
		// Applies a host create on a client: reuse the creator's own object by local id, reuse a
		// known net id, or spawn a fresh copy.
		if (isHost)
			return;

		var reader = new NetReader (false);

		var localId = reader.ReadString (message.data);
		var netId = reader.ReadUInt (message.data);
		var objType = reader.ReadShort (message.data);
		var teamClassId = reader.ReadShort (message.data);
		var mass = reader.ReadFloat (message.data);
		var pos = reader.ReadVector3 (message.data);
		var force = reader.ReadVector2 (message.data);
		var move = reader.ReadVector3 (message.data);

		Debug.Log ("Receive_Host_CreateObject. localId: " + localId + "; netId: " + netId);

		var playObjectType = PlayObject.GetTypeById (objType);
		var team = TeamController.Instance.GetTeamByTeamClassId (teamClassId);

		PhysicObject obj = null;

		if (!_networkObjects.ContainsKey (netId)) {
			if (_objectsTemporaryData.ContainsKey (localId))
				obj = _objectsTemporaryData [localId];
			else {
				obj = Spawner.Network_SpawnPhysicObject (playObjectType, team, pos, mass, netId, true);
				// The local id "null" arrives when the host resends an object on request, and no
				// temporary entry is stored under it.
				if (localId != "null")
					_objectsTemporaryData.Add (localId, obj);
			}
			_networkObjects.Add (netId, obj);

			// A new constellation-type object triggers a request for the full constellation data
			// from the host.
			if (playObjectType == ConstellationDrawer.Instance.GetObjectType ()) {
				Send_Client_GetConstellations ();
			}
		}
		else
			obj = _networkObjects [netId];

		if (obj == null)
			return;

		// The offset to the host position is handed to the body as a correction force and not as a
		// snap; for example, host x=10 and local x=8 give a correction of (2,0,0).
		var correction = pos - obj.transform.position;
		obj.Body.CorrectionForce = correction;
		obj.Body.SetForce (force);
		// The move vector is split into a direction and a magnitude, so a move of (0,3,4) becomes
		// a unit direction with speed 5.
		obj.Body.Move (move.normalized, move.magnitude);
	}

	private void Receive_Host_RemoveObject (NetMessage message) {
		if (isHost)
			return;

		var reader = new NetReader (false);

		var netId = reader.ReadUInt (message.data);

		Debug.Log ("Receive_Host_CreateObject. netId: " + netId);

		if (!_networkObjects.ContainsKey (netId))
			return;

		var obj = _networkObjects [netId];
		// The mapping is dropped before Destroy, so the client's own destroy callback finds
		// nothing left to remove.
		_networkObjects.Remove (netId);
		
		if (obj == null)
			return;
		
		obj.Destroy ();
	}

	/// <summary>
	/// The killer may not be known locally, in which case the kill is applied with a null killer.
	/// </summary>
	private void Receive_Host_KillObject (NetMessage message) {
		if (isHost)
			return;

		var reader = new NetReader (false);

		var netId = reader.ReadUInt (message.data);
		var killerNetId = reader.ReadUInt (message.data);

		var type = reader.ReadInt (message.data);

		var obj =  _networkObjects.ContainsKey(netId) ? _networkObjects [netId] : null;
		var killer = _networkObjects.ContainsKey(killerNetId) ? _networkObjects [killerNetId] : null;
		
		if (obj == null)
			return;

		obj?.Kill (killer, PhysicObject.GetKillType (type), true);
	}

	private void Receive_Host_UpdateObjectPosition (NetMessage message) {
		if (isHost)
			return;

		var reader = new NetReader (false);

		var netId = reader.ReadUInt (message.data);
		var pos = reader.ReadVector3 (message.data);
		var force = reader.ReadVector2 (message.data);
		var move = reader.ReadVector3 (message.data);
		
		if (!_networkObjects.ContainsKey (netId)) {
			Debug.Log("Receive_Host_UpdateObjectPosition: Object is NOT FOUND. net id: " + netId);
			// An unknown id makes the client ask the host to resend the object's creation message.
			Send_Client_ObjectIsNull (netId);
			return;
		}
		
		var obj = _networkObjects [netId];

		if (obj == null)
			return;

		var correction = pos - obj.transform.position;
		obj.Body.CorrectionForce = correction;
		
		obj.Body.SetForce (force);
		obj.Body.Move (move.normalized, move.magnitude);
	}

	private void Receive_Host_UpdateObjectMass (NetMessage message) {
		if (isHost)
			return;

		var reader = new NetReader (false);

		var netId = reader.ReadUInt (message.data);
		var mass = reader.ReadFloat (message.data);

		// Non-positive masses are ignored here, so a client body is never set to zero or negative
		// mass by this message.
		if (mass <= 0f)
			return;
		
		if (!_networkObjects.ContainsKey (netId)) {
			Debug.Log("Receive_Host_UpdateObjectMass: Object is NOT FOUND. net id: " + netId);
			Send_Client_ObjectIsNull (netId);
			return;
		}
		
		var obj = _networkObjects [netId];

		if (obj == null)
			return;

		obj.Body.Mass = mass;
	}

	private void Receive_Host_UpdateConstellations (NetMessage message) {
		if (isHost)
			return;

		Debug.Log("Receive_Host_UpdateConstellations...");
		var reader = new NetReader (false);

		var amount = reader.ReadInt (message.data);
		var constellationData = new Dictionary<int, ConstellationUnitData>();

		if (amount > 0) {
			// Pairs whose objects are not known locally are skipped after asking the host to
			// resend them, so the drawer gets only the pairs that could be resolved.
			for (int i = 0; i < amount; i++) {
				var netId_connector = reader.ReadUInt(message.data);
				var netId_connectedObject = reader.ReadUInt(message.data);

				PhysicObject connector = null;
				PhysicObject connectedObj = null;

				if (!_networkObjects.ContainsKey (netId_connector)) {
					Send_Client_ObjectIsNull (netId_connector);
				}
				else {
					connector = _networkObjects [netId_connector];
				}
				
				if (!_networkObjects.ContainsKey (netId_connectedObject)) {
					Send_Client_ObjectIsNull (netId_connectedObject);
				}
				else {
					connectedObj = _networkObjects [netId_connectedObject];
				}

				if (connectedObj == null || connector == null) {
					Debug.Log("Error create constellation unit: objects is not found");
					continue;
				}
				
				var unitData = new ConstellationUnitData (connector, connectedObj);
				// Units are keyed by the unit data's own hash code before the whole set replaces
				// the drawer's data.
				constellationData.Add(unitData.GetHashCode(), unitData);
			}
		}
		
		ConstellationDrawer.Instance?.UpdateConstellationData (constellationData);
	}

	private void Receive_Host_GetEnergy (NetMessage message) {
		if (IsHost)
			return;

		var reader = new NetReader (false);

		var killerTeamClass = reader.ReadInt (message.data);
		var pos = reader.ReadVector3 (message.data);
		var energy = reader.ReadInt (message.data);

		var player = PlayerController.Instance?.GetLocalPlayer ();
		// The floating energy text appears only on the device whose local player is on the
		// killer's team.
		if (player == null || (int) player.GetTeam ().TeamClass != killerTeamClass)
			return;

		UIGame.Instance?.ShowEnergyByKilledObject (pos, energy);
	}

	private void Receive_Host_GetDamage (NetMessage message) {
		var reader = new NetReader (false);

		var netId_sender = reader.ReadUInt (message.data);
		var netId_receiver = reader.ReadUInt (message.data);
		var receiverPos = reader.ReadVector3 (message.data);
		var damage = reader.ReadInt (message.data);
		
		if (!_networkObjects.ContainsKey (netId_receiver))
			return;
		
		var receiver = _networkObjects [netId_receiver];

		// Damage numbers are shown only for StarGiant receivers, at the position that the host
		// reported.
		if (receiver == null || receiver.Type != PlayObjectType.StarGiant)
			return;

		UIGame.Instance?.ShowDamage (receiverPos, damage);
	}

	/// <summary>
	/// CLIENT
	/// </summary>
	private void Receive_Client_CreateObject (NetMessage message) {
		// The host spawns its own copy of a client's launched object and then broadcasts it with
		// the client's local id, so the sender adopts its existing object and the other clients
		// spawn new ones.
		if (!isHost)
			return;

		var reader = new NetReader (false);

		var localId = reader.ReadString (message.data);
		var objType = reader.ReadShort (message.data);
		var teamClassId = reader.ReadShort (message.data);
		var mass = reader.ReadFloat (message.data);
		var pos = reader.ReadVector3 (message.data);
		var force = reader.ReadVector2 (message.data);
		var move = reader.ReadVector3 (message.data);

		Debug.Log ("Receive_Client_CreateObject. localId: " + localId);

		var playObjectType = PlayObject.GetTypeById (objType);
		var team = TeamController.Instance.GetTeamByTeamClassId (teamClassId);

		// A repeat request for the same local id is ignored, so one client object never gets two
		// net ids.
		if (_objectsTemporaryData.ContainsKey (localId))
			return;

		objectNetId++;
		while (_networkObjects.ContainsKey (objectNetId))
			objectNetId++;

		PhysicObject obj = Spawner.Network_SpawnPhysicObject (playObjectType, team, pos, mass, objectNetId, true);

		_objectsTemporaryData.Add (localId, obj);

		obj.Body.SetForce (force);
		obj.Body.Move (move.normalized, move.magnitude);

		_networkObjects.Add (objectNetId, obj);
		
		// Broadcast with the client's local id, which lets the originating client match its own
		// object.
		Send_Host_CreateObject (obj, localId, objectNetId);
	}

	private void Receive_Client_ObjectIsNull (NetMessage message) {
		if (!isHost)
			return;

		var reader = new NetReader (false);

		var netId = reader.ReadUInt (message.data);

		Debug.Log ("Receive_Client_ObjectIsNull. netId: " + netId);

		if (!_networkObjects.ContainsKey (netId)) {
			Debug.Log ("Receive_Client_ObjectIsNull. netId: " + netId + " - IS NOT FOUND ON HOST DATA");
			return;
		}

		var obj = _networkObjects [netId];
		if (obj == null)
			return;

		// Resent with the "null" local id and broadcast to all; clients that already have this net
		// id only apply the position correction.
		Send_Host_CreateObject (obj, "null", netId);
	}

	private void Receive_Client_GetConstellations (NetMessage message) {
		if (!isHost)
			return;

		// Answers a client's request with a full constellation broadcast to every participant.
		Send_Host_UpdateConstellations ();
	}
}
