/*
 * Keeps one panel shown at a time, plus a stack of the panels it replaced so that back can return
 * to them. The menu, application and game events subscribed in ConnectToEvents call the public
 * Open methods. Each of these goes through Open, which records history, and then Switch, which
 * hides the old panel and shows the new one. Menu, game and statistics open as roots and clear the
 * stack, so back cannot step past them. EnableLoading shows or hides the loading panel without
 * touching the current panel or the stack.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One panel is active at a time, switched by the menu, application and game events; back returns
/// to the panel shown before.
/// </summary>
public class UIPanelController : ControllerBase
{
    [SerializeField] UIPanelBase menuPanel;
    [SerializeField] UIPanelBase singlePlayerPanel;
    [SerializeField] UIPanelBase levelPanel;
    [SerializeField] UIPanelBase multiplayerPanel;
    [SerializeField] UIPanelBase shopPanel;
    [SerializeField] UIPanelBase settingsPanel;
    [SerializeField] UIPanelBase popupPanel;
    [SerializeField] UIPanelBase loadingPanel;
    [SerializeField] UIPanelBase gamePanel;
    [SerializeField] UIPanelBase pausePanel;
    [SerializeField] UIPanelBase statisticPanel;
    public UIQuestionPanel questionPanel;

    /// <summary>
    /// The panel shown now, null before the first Open; only Switch assigns it.
    /// </summary>
    private UIPanelBase _current;
    /// <summary>
    /// Panels to go back to, latest on top: a non-root Open pushes the panel it replaces,
    /// ReturnBack pops one, and a root Open clears the stack.
    /// </summary>
    private readonly Stack<UIPanelBase> _history = new Stack<UIPanelBase>();

    public static UIPanelController Instance { get; protected set; }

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

    protected override void ConnectToEvents()
    {
        base.ConnectToEvents();
        MenuController.OnSelectMenu += OpenMenu;
        MenuController.OnSelectSinglePlayer += OpenSinglePlayer;
        MenuController.OnSelectLevelMenu += OpenLevel;
        MenuController.OnSelectMultiPlayer += OpenMultiplayer;
        MenuController.OnSelectShop += OpenShop;
        MenuController.OnReturnBack += ReturnBack;
        ApplicationController.OnSelectSettings += OpenSettings;
        ApplicationController.OnSelectQuestion += OpenQuestion;
        ApplicationController.OnSelectPopup += OpenPopup;
        ApplicationController.OnEnableLoading += EnableLoading;
        GameControllerBase.OnGameStarted += OpenGame;
        GameControllerBase.OnReturnToGame += OpenGame;
        GameControllerBase.OnGamePaused += OpenPause;
        GameControllerBase.OnGameEnded += OpenStatistic;
    }

    protected override void DisconnectFromEvents()
    {
        base.DisconnectFromEvents();
        MenuController.OnSelectMenu -= OpenMenu;
        MenuController.OnSelectSinglePlayer -= OpenSinglePlayer;
        MenuController.OnSelectLevelMenu -= OpenLevel;
        MenuController.OnSelectMultiPlayer -= OpenMultiplayer;
        MenuController.OnSelectShop -= OpenShop;
        MenuController.OnReturnBack -= ReturnBack;
        ApplicationController.OnSelectSettings -= OpenSettings;
        ApplicationController.OnSelectQuestion -= OpenQuestion;
        ApplicationController.OnSelectPopup -= OpenPopup;
        ApplicationController.OnEnableLoading -= EnableLoading;
        GameControllerBase.OnGameStarted -= OpenGame;
        GameControllerBase.OnReturnToGame -= OpenGame;
        GameControllerBase.OnGamePaused -= OpenPause;
        GameControllerBase.OnGameEnded -= OpenStatistic;
    }

    public void OpenMenu() { Open(menuPanel, true); }
    public void OpenSinglePlayer() { Open(singlePlayerPanel); }
    public void OpenLevel() { Open(levelPanel); }
    public void OpenMultiplayer() { Open(multiplayerPanel); }
    public void OpenShop() { Open(shopPanel); }
    public void OpenSettings() { Open(settingsPanel); }
    public void OpenQuestion() { Open(questionPanel); }
    public void OpenPopup() { Open(popupPanel); }
    /// <summary>
    /// Bound to both game start and return to game. As a root it clears the stack, so back does
    /// nothing in the game until the pause panel is opened and pushes the game panel.
    /// </summary>
    public void OpenGame() { Open(gamePanel, true); }
    public void OpenPause() { Open(pausePanel); }
    public void OpenStatistic() { Open(statisticPanel, true); }

    /// <summary>
    /// The loading panel covers the current one while it loads.
    /// </summary>
    public void EnableLoading(bool enable)
    {
        if (loadingPanel != null)
            loadingPanel.Show(enable);
    }

    public void ReturnBack()
    {
        if (_history.Count == 0)
            return;
        // Going through Switch rather than Open keeps the panel being left off the stack. Repeated
        // back presses therefore walk further back instead of toggling between two panels.
        UIPanelBase previous = _history.Pop();
        Switch(previous);
    }

    /// <summary>
    /// A root panel (menu, game, statistics) starts a new history.
    /// </summary>
    private void Open(UIPanelBase panel, bool root = false)
    {
        // Reopening the panel already shown does nothing, so a panel is never pushed as its own
        // previous one. A reference left unset in the editor is ignored the same way.
        if (panel == null || panel == _current)
            return;
        // For example, menu, then single player, then level leaves [menu, single player] on the
        // stack; back shows single player, and a second back shows the menu.
        if (root)
            _history.Clear();
        else if (_current != null)
            _history.Push(_current);
        Switch(panel);
    }

    private void Switch(UIPanelBase panel)
    {
        if (_current != null)
            _current.Show(false);
        _current = panel;
        if (_current != null)
            _current.Show(true);
    }
}
