/*
 * Turns menu button presses into static events that screens subscribe to, so the controller holds
 * no screen state itself. Each Select method raises its event only when it has subscribers. Start
 * raises OnSelectMenu so the main menu is the first screen, and the multiplayer entry is gated on
 * GPSController authentication.
 */
using UnityEngine;
using System;
public class MenuController : ControllerBase
{
    #region Events
    public static event Action OnSelectMenu;
    public static event Action OnReturnBack;

    public static event Action OnSelectSinglePlayer;
    public static event Action OnSelectLevelMenu;
    public static event Action OnSelectMultiPlayer;
    public static event Action OnSelectTopTable;
    public static event Action OnSelectAchievementsBoard;
    public static event Action OnSelectShop;
    #endregion

    #region PublicSection
    #region APIMethods
    public void ReturnBack()
    {
        if (OnReturnBack == null) return;
        OnReturnBack();
    }

    public void SelectMenu()
    {
        if (OnSelectMenu == null) return;
        OnSelectMenu();
    }

    public void SelectSinglePlayerMenu()
    {
        if (OnSelectSinglePlayer == null) return;
        OnSelectSinglePlayer();
    }

    public void SelectLevelMenu()
    {
        if (OnSelectLevelMenu == null) return;
        OnSelectLevelMenu();
    }

    public void SelectMultiPlayerMenu()
    {
        // When not authenticated, OnSelectMultiPlayer is not raised. The player is sent back to
        // the main menu, and a no-connection popup is shown if a popup controller exists.
        if (!GPSController.IsAuthenticated())
        {
            SelectMenu();
            if (PopupMessageControllerBase.Instance != null) PopupMessageControllerBase.Instance.TryShowNoConnectionPopUp();
            return;
        }

        if (OnSelectMultiPlayer == null) return;
        OnSelectMultiPlayer();
    }

    public void SelectTopTable()
    {
        if (OnSelectTopTable == null) return;
        OnSelectTopTable();
    }

    public void SelectAchievementsBoard()
    {
        if (OnSelectAchievementsBoard == null) return;
        OnSelectAchievementsBoard();
    }

    public void SelectShop()
    {
        if (OnSelectShop == null) return;
        OnSelectShop();
    }
    #endregion
    #endregion

    #region AccessMethods
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static MenuController Instance { get; protected set; }
    #endregion

    #region UnityMethods
    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    /// <summary>
    /// Unity runs every scene object's Awake and OnEnable before any Start, so handlers subscribed
    /// there receive this initial menu event.
    /// </summary>
    private void Start()
    {
        SelectMenu();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }
    #endregion
}
