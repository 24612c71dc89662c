/*
 * Opens one-shot tip popups in response to menu and game-start events, and suppresses every popup
 * when tips are turned off in GameSettingsController.
 */
using UnityEngine;
using System;

public class TooltipController : PopupMessageControllerBase
{
	public static TooltipController Instance { get; protected set; }

	/// <summary>
	/// The handlers reach the popup through the static Instance, since field initializers cannot
	/// use this; keeping them in fields lets the same delegate be both added and removed.
	/// </summary>
	System.Action OpenPopup_SingleGameInfo = () =>
	{
		Instance.OpenPopup("SingleGameInfo");
	};

	System.Action OpenPopup_RatingGameInfo = () =>
	{
		Instance.OpenPopup("RatingGameInfo");
	};
	System.Action OpenPopup_LaunchOrbitObjectInfo = () =>
	{
		GameControllerBase gameController = GameControllerBase.Instance;
		// Game-start tips are skipped in multiplayer or when no game controller exists; the number
		// passed is the popup's time argument.
		if (gameController == null || gameController.GetGameType() == GameType.MultiPlayer)
			return;
		Instance.OpenPopup("LaunchOrbitObjectInfo", 0.5f);
	};

	System.Action OpenPopup_ConditionOfVictoryInfo = () =>
	{
		GameControllerBase gameController = GameControllerBase.Instance;
		if (gameController == null || gameController.GetGameType() == GameType.MultiPlayer)
			return;
		Instance.OpenPopup("ConditionOfVictoryInfo", 1.5f);
	};

	#region MonoBehaviour
	protected override void Awake()
	{
		Instance = this;
	}

	protected override void OnDestroy()
	{
		Instance = null;
	}
	#endregion

	#region Network and Event
	protected override void ConnectToEvents()
	{
		Debug.Log("ConnectToEvents");
		MenuController.OnSelectSinglePlayer += OpenPopup_SingleGameInfo;
		UISinglePlayer.OnSelectCampaign += OpenPopup_RatingGameInfo;
		// Both game-start tips subscribe to the same event and run in subscription order.
		GameControllerBase.OnGameStarted += OpenPopup_LaunchOrbitObjectInfo;
		GameControllerBase.OnGameStarted += OpenPopup_ConditionOfVictoryInfo;
	}

	protected override void DisconnectFromEvents()
	{
		Debug.Log("DisconnectFromEvents");
		MenuController.OnSelectSinglePlayer -= OpenPopup_SingleGameInfo;
		UISinglePlayer.OnSelectCampaign -= OpenPopup_RatingGameInfo;
		GameControllerBase.OnGameStarted -= OpenPopup_LaunchOrbitObjectInfo;
		GameControllerBase.OnGameStarted -= OpenPopup_ConditionOfVictoryInfo;
	}
	#endregion

	public override void OpenPopup(string name, float time = 0, bool oneTime = true, Action action = null)
	{
		// As an override of the virtual OpenPopup, every call on this controller checks the tips
		// setting first; GameSettingsController.Instance must exist by then.
		if (!GameSettingsController.Instance.TipsIsEnable())
			return;

		base.OpenPopup(name, time, oneTime, action);
	}
}
