/*
 * Keeps one on-screen player card per team in step with the game. When a game starts, the panel is
 * rebuilt with a card for each player, keyed by team class, and then every card is refreshed and
 * given a network label. Later events refresh a single card when a play object is created or a
 * player is defeated. Network labels are redone when a participant or the local player leaves the
 * room. Static callbacks reach the live panel through Instance, which Awake sets and OnDestroy
 * clears.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGamePlayersController : ControllerBase
{
	[SerializeField] UIGamePlayer uiGamePlayer_pref;
	[SerializeField] GameObject playersPanel;

	[SerializeField] LocalizedString str_playerNetworkState_online;
	[SerializeField] LocalizedString str_playerNetworkState_offline;

	[SerializeField] Color color_networkState_online = Color.green;
	[SerializeField] Color color_networkState_offline = Color.red;

	/// <summary>
	/// Cards by team class, rebuilt from scratch on each game start, so lookups before the first
	/// start find nothing.
	/// </summary>
	Dictionary<TeamClass, UIGamePlayer> uiPlayers = new Dictionary<TeamClass, UIGamePlayer>();
	#region Instance
	public static UIGamePlayersController Instance
	{
		private set;
		get;
	}
	#endregion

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
	#region ConnectToEvents
	protected override void ConnectToEvents()
	{
		PlayObject.OnNewPlayObjectCreated += OnUpdateObjectsCount;
		// OnGameStarted gets two handlers, and multicast delegates run in subscription order.
		// Adding CreateUIPlayersPanel before UpdateUIPlayersPanel makes the cards exist before
		// they are refreshed and labelled.
		GameControllerBase.OnGameStarted += CreateUIPlayersPanel;
		// The defeat event lives on the game instance, so it is hooked only if a game controller
		// already exists when events connect.
		if (GameControllerBase.Instance != null)
		{
			GameControllerBase.Instance.OnPlayerDefeat += UpdateUIPlayer;
		}
		GPSNetworkController.OnParticipantLeftRoom += UpdatePlayersNetworkState;
		GPSNetworkController.OnLeaveRoom += UpdatePlayersNetworkState;
		GameControllerBase.OnGameStarted += UpdateUIPlayersPanel;
		base.ConnectToEvents();
	}

	protected override void DisconnectFromEvents()
	{
		PlayObject.OnNewPlayObjectCreated -= OnUpdateObjectsCount;
		GameControllerBase.OnGameStarted -= CreateUIPlayersPanel;
		if (GameControllerBase.Instance != null)
		{
			GameControllerBase.Instance.OnPlayerDefeat -= UpdateUIPlayer;
		}
		GPSNetworkController.OnParticipantLeftRoom -= UpdatePlayersNetworkState;
		GPSNetworkController.OnLeaveRoom -= UpdatePlayersNetworkState;
		GameControllerBase.OnGameStarted -= UpdateUIPlayersPanel;
		base.DisconnectFromEvents();
	}

	#endregion
	#region UIPlayers
	UIGamePlayer GetUIPlayer(Player player)
	{
		// Returns null for a null player or for a team class with no card, so callers skip such
		// players.
		if (player == null) { return null; }
		TeamClass key = player.GetTeam().TeamClass;
		return uiPlayers.ContainsKey(key) ? uiPlayers[key] : null;
	}

	/// <summary>
	/// A field initializer cannot use this, so the handler reaches the panel through Instance and
	/// does nothing once the panel is gone; the same delegate object is added and removed.
	/// </summary>
	System.Action<PlayObject> OnUpdateObjectsCount = delegate (PlayObject obj){
		if(UIGamePlayersController.Instance == null){ return; }
		else{
			UIGamePlayersController.Instance.UpdateUIPlayer(PlayerController.Instance.GetPlayer(obj.team.TeamClass));
		}

	};

	void CreateUIPlayersPanel()
	{
		DestroyUIPlayers();
		foreach (Player player in PlayerController.Instance.GetPlayersList())
		{
			GameObject go = Instantiate(uiGamePlayer_pref.gameObject);
			go.transform.SetParent(playersPanel.transform, false);
			UIGamePlayer uiPlayer = go.GetComponent<UIGamePlayer>();
			// Each player needs a distinct team class, because a repeated key makes Dictionary.Add
			// throw.
			uiPlayers.Add(player.GetTeam().TeamClass, uiPlayer);
			uiPlayer.SetIsDefeat(false);
			UpdateUIPlayer(player);
		}
	}

	void DestroyUIPlayers()
	{
		foreach (KeyValuePair<TeamClass, UIGamePlayer> pair in uiPlayers)
		{
			if (pair.Value != null) { Destroy(pair.Value); }
		}
		// Any UIGamePlayer left under the panel, tracked or not, has its whole object destroyed.
		UIGamePlayer[] players = playersPanel.GetComponentsInChildren<UIGamePlayer>();
		foreach (UIGamePlayer ui_player in players)
		{
			Destroy(ui_player.gameObject);
		}
		uiPlayers = new Dictionary<TeamClass, UIGamePlayer>();
	}

	void UpdateUIPlayersPanel()
	{
		foreach (Player player in PlayerController.Instance.GetPlayersList())
		{
			UpdateUIPlayer(player);
		}
		UpdatePlayersNetworkState();
	}
	public void UpdatePlayersNetworkState(){
		GameControllerBase game = GameControllerBase.Instance;
		if (game == null) { return; }
		GPSNetworkController network = GPSNetworkController.Instance;
		if (network == null) { return; }
		foreach (Player player in PlayerController.Instance.GetPlayersList())
		{
			UIGamePlayer ui_player = GetUIPlayer(player);
			if (ui_player == null) { continue; }
			PlayerNetworkState state = network.GetPlayerNetworkState(player.Name);
			// Network labels show only in multiplayer; in any other game type the label is hidden.
			if(game.GetGameType() == GameType.MultiPlayer){
				Debug.Log("is a multiplayer game");
				UpdatePlayerNetworkState(ui_player, state);
				ui_player.EnableNetworkState(true);
			}else{
				ui_player.EnableNetworkState(false);
			}
		}
	}

	void UpdatePlayerNetworkState(UIGamePlayer ui_player, PlayerNetworkState state){
		string str;
		Color color;
		switch(state){
			case PlayerNetworkState.Online:
				str = str_playerNetworkState_online.GetText();
				color = color_networkState_online;
				break;
			case PlayerNetworkState.Offline:
				str = str_playerNetworkState_offline.GetText();
				color = color_networkState_offline;
				break;
			// Any state other than Online is shown the same way as Offline.
			default:
				str = str_playerNetworkState_offline.GetText();
				color = color_networkState_offline;
				break;
		}
		ui_player.SetNetworkState(str, color);
	}

	void UpdateUIPlayer(Player player)
	{
		UIGamePlayer ui_player = GetUIPlayer(player);
		if (ui_player == null) { return; }
		ui_player.SetName(player.Name);
		ui_player.SetAvatar(player.Icon);
		ui_player.SetTeamClass(player.GetTeam().TeamClass);
		ui_player.SetGiantsCount(player.GetObjectsList(PlayObjectType.StarGiant).Count);
		ui_player.UpdateColor();
		ui_player.SetIsDefeat(player.GetState() == PlayerState.Defeat);
	}
	#endregion
}
