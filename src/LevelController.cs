/*
 * Keeps a single playable level at a time by cloning one of the serialized LevelData templates
 * (standard, rating, network, or the campaign's selected level), then filling in its map size,
 * slots and players. Every creation path goes through CreateNewLevelData, which destroys the
 * previous level object and points GameControllerBase.Instance at the new clone.
 * OnNewGameLevelCreated is raised afterwards. Before the start, SetMapSize, SetSlotStatus and
 * SetAILevel edit the level only while it is not started. StartNewGameLevel builds the map,
 * registers and places each slot's player, creates AI, spawns the start layouts and marks the
 * level started. ClearGameLevel tears the other controllers down and marks the level not started
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class LevelController : ControllerBase
{
    [SerializeField] private LevelData _levelStandartPref;
    [SerializeField] private LevelData _levelRatingGamePref;
    [SerializeField] private LevelData _levelNetworkGamePref;
    /// <summary>
    /// This is the live clone, not a template; only CreateNewLevelData assigns it.
    /// </summary>
    private LevelData _currentLevel = null;
    /// <summary>
    /// StartNewGameLevel refuses to start when the player count is below this value, counted after
    /// UpdateAndFixTeams.
    /// </summary>
    [SerializeField] private int _minPlayers = 2;

    //singleton
    public static LevelController Instance { get; protected set; }
    public LevelData GetCurrentLevel() => _currentLevel;
    public int GetMinPlayers() => _minPlayers;

    //events
    public static event Action OnNewGameLevelStarted;
    public static event Action OnNewGameLevelCreated;    //событие создания нового уровня
    public static event Action OnPrepareToStartGameLevel;
    public static event Action OnGameLevelCleared; //событие очищения игрового уровня
    public static event Action OnGameLevelRestarted;

    public LevelData GetStandartTemplate()
    {
        return _levelStandartPref;
    }

    public LevelData GetRatingGameTemplate()
    {
        return _levelRatingGamePref;
    }

    public LevelData GetNetworkGameTemplate()
    {
        return _levelNetworkGamePref;
    }

    /// <summary>
    /// A null template returns null and leaves the current level untouched. Otherwise the old level
    /// object is destroyed and the template is cloned. The clone's LevelData becomes the current
    /// level, and its GameControllerBase becomes the global game controller.
    /// </summary>
    private LevelData CreateNewLevelData(LevelData dataPref)
    {
        if (dataPref == null)
            return null;

        DestroyCurrentGameLevel();
        GameObject levelObject = Instantiate(dataPref.gameObject);
        levelObject.name = "_levelTemplate";
        LevelData level = levelObject.GetComponent<LevelData>();
        this._currentLevel = level;
        GameControllerBase.Instance = levelObject.GetComponent<GameControllerBase>();
        return level;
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

    /// <summary>
    /// Slot status changes are handled only while the controller is enabled; DisableController
    /// removes the same handler.
    /// </summary>
    public override void EnableController()
    {
        SlotData.OnUpdateStatus += UpdateSlotStatusData;
        base.EnableController();
    }

    public override void DisableController()
    {
        SlotData.OnUpdateStatus -= UpdateSlotStatusData;
        base.DisableController();
    }

    public LevelData NewStandartGameLevel()
    {
        LevelData level = CreateNewStandartLevel();
        OnNewGameLevelCreated?.Invoke();
        return level;
    }

    public LevelData NewRatingGameLevel()
    {
        return NewGameLevel(GetRatingGameTemplate());
    }

    public LevelData NewNetworkGameLevel( List<Player> players, MapSizeData mapSize)
    {
        LevelData level = CreateNewNetworkGameLevel(players, mapSize);
        OnNewGameLevelCreated?.Invoke();
        return level;
    }

    /// <summary>
    /// OnNewGameLevelCreated is raised once the clone is in place, and also when pref is null and
    /// the result is null.
    /// </summary>
    public LevelData NewGameLevel(LevelData pref)
    {
        LevelData level = CreateNewLevelData(pref);
        OnNewGameLevelCreated?.Invoke();
        return level;
    }

    public LevelData NewSelectedCampaignLevel()
    {
        CampaignController campaign = CampaignController.Instance;
        // With no campaign controller or no selected level this returns null before anything is
        // destroyed.
        if (campaign == null || campaign.GetSelectedLevel(true)==null)
            return null;

        return NewGameLevel(campaign.GetSelectedLevel(true));
    }

    public void SetMapSize(MapSizeData sizeData)
    {
        // Edits are ignored once the level has started, so map size and slots change only before
        // the game begins; with no level the call does nothing.
        if (_currentLevel == null || _currentLevel.IsStarted)
            return;
        _currentLevel.SetMapSize(sizeData, true, true);
    }

    public void SetSlotStatus(int slotNum, SlotStatus status)
    {
        if (_currentLevel == null || _currentLevel.IsStarted)
            return;

        // Slot numbers for which GetSlot returns null are ignored.
        SlotData slot = _currentLevel.GetSlot(slotNum);
        if (slot != null)
            slot.SetStatus(status) ;
    }

    public void SetAILevel(SlotData slot, AILevel level)
    {
        if (_currentLevel == null || _currentLevel.IsStarted)
            return;
        // Sets the level-wide AI level, which StartNewGameLevel uses for AI slots that have no AI
        // template of their own.
        _currentLevel.SetAILevel(level);
    }

    private LevelData CreateNewStandartLevel()
    {
        if (GetStandartTemplate() == null)
            return null;

        DestroyCurrentGameLevel();
        LevelData level = CreateNewLevelData(GetStandartTemplate());
        // A standard level uses the map size named "Small" and standard slots, with one local
        // human player and one non-local AI player placed into free slots.
        MapSizeData mapSize = MapController.Instance.GetMapSize("Small");
        level.SetMapSize(mapSize, true, true);
        level.CreateNewStandartSlots(true);
        level.AddPlayerToFreeSlot(new Player(PlayerControlType.Human, true, PlayerState.WaitForPlay));
        level.AddPlayerToFreeSlot(new Player(PlayerControlType.AI, false, PlayerState.WaitForPlay));

        return _currentLevel;
    }

    private LevelData CreateNewNetworkGameLevel(List<Player> players, MapSizeData mapSize)
    {
        if (GetNetworkGameTemplate() == null)
            return null;

        DestroyCurrentGameLevel();
        LevelData level = CreateNewLevelData(GetNetworkGameTemplate());
        level.SetMapSize(mapSize, true, true);
        // The template's slots are removed and standard slots are recreated with false. Each given
        // player then takes a free slot in list order.
        level.RemoveAllSlots();
        level.CreateNewStandartSlots(false);
        Debug.Log("players count: " + players.Count);
        foreach (var p in players)
            level.AddPlayerToFreeSlot(p);

        return _currentLevel;
    }

    /// <summary>
    /// Neutral-team layouts take their skin from the standard neutral skin pack. Other layouts take
    /// it from the skin pack of the player in the slot that owns their team, and are skipped when
    /// that slot or player is missing. Each spawned object is shifted by the map centre, so layout
    /// positions are relative to it.
    /// </summary>
    private void SpawnLevelStartLayouts()
    {
        if (_currentLevel == null || _currentLevel.GetMapData()==null)
            return;

        List<PhysicObject> list = _currentLevel.GetStartLayouts();
        foreach(var layout in list)
        {
            if (layout == null)
                continue;

            Vector2 pos = _currentLevel.GetMapData().GetCentr();
            Team team = layout.team;
            Skin skin;
            if (team.TeamClass == TeamClass.Neutral)
            {
                skin = SkinController.Instance.GetStandartTeamSkinPack(team.TeamClass).GetSkin(layout.Type);
            }
            else
            {
                SlotData s = _currentLevel.GetSlotByTeam(team);
                if (s == null)
                    continue;

                Player p = s.GetPlayer();
                if (p == null)
                    continue;

                skin = p.GetSkinPack().GetSkin(layout.Type);
            }

            PhysicObject spawned = Spawner.SpawnPhysicObject(layout, skin);
            spawned.transform.position += (Vector3)pos;
        }
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so the old level object still exists for the
    /// rest of the current frame.
    /// </summary>
    public void DestroyCurrentGameLevel()
    {
        if (_currentLevel != null)
            Destroy(_currentLevel.gameObject);
    }

    /// <summary>
    /// Returns false without starting when there is no level, too few players, or the level is
    /// already started. The game controller is enabled, teams are fixed and
    /// OnPrepareToStartGameLevel is raised before the last two checks, so listeners see the prepare
    /// event even when the start fails.
    /// </summary>
    public bool StartNewGameLevel(bool createStartObjects = true)
    {

        if (GetCurrentLevel() == null)
        {
            Debug.Log("error start new game level: current level template is null");
            return false;
        }

        LevelData level = GetCurrentLevel();
        level.Game().EnableController();
        level.UpdateAndFixTeams();
        OnPrepareToStartGameLevel?.Invoke();

        if (level.GetPlayersCount() < GetMinPlayers())
        {
            Debug.Log("incorrect players count!");
            return false;
        }

        if (level.IsStarted)
        {
            Debug.Log("level already started!");
            return false;
        }

        Map map = MapController.Instance.CreateNewMap(level.GetMapData());

        //players config
        foreach (SlotData slot in level.GetSlotsData())
        {
            Player player = slot.GetPlayer();
            if (player == null)
            {
                Debug.Log("error set player config: player is null");
                continue;
            }

            Debug.Log("Player name: " + player.Name);

            // The local player takes its current name and the locally selected team, and teams are
            // fixed again after that change.
            if (player.IsLocal)
            {
                player.UpdateLocalName();
                slot.SetTeam(LocalPlayerData.GetSelectedTeam());
                level.UpdateAndFixTeams();
            }

            // When the level uses a general config, it replaces each slot's own config before
            // UpdatePlayerConfig runs. Starting energy comes from whichever config results.
            if (level.UseGeneralPlayerConfig)
                slot.SetPlayerConfig(level.GetGeneralPlayerConfig());

            slot.UpdatePlayerConfig();
            slot.UpdatePlayerTeam();
            player.SetEnergy(player.GetConfig().GetStartEnergy());

            PlayerController.Instance.AddNewPlayer(player);
            // ToTeam uses the team class's integer value as the spawn point number, so a team
            // class with value 2 gets spawn point 2. ToRandom and any other value pick a random
            // empty point.
            switch (player.GetConfig().SpawnPointRelativeType)
            {
                case SpawnPointRelativeType.ToNumber:
                    map.AddPlayerToEmptySpawnPoint(player, player.GetConfig().GetSpawnPointNumber());
                    break;

                case SpawnPointRelativeType.ToRandom:
                    map.AddPlayerToRandomEmptySpawnPoint(player);
                    break;

                case SpawnPointRelativeType.ToTeam:
                    map.AddPlayerToEmptySpawnPoint(player, (int)player.GetTeam().TeamClass);
                    break;

                default:
                    map.AddPlayerToRandomEmptySpawnPoint(player);
                    break;
            }

            if (player.GetControl() == PlayerControlType.AI)
            {
                AIBase ai;
                // A slot's own AI template takes precedence over the level-wide AI level.
                if(slot.GetAITemplate()==null)
                    ai = AIController.Instance.CreateNewAI(player, level.GetAILevel());
                else
                    ai = AIController.Instance.CreateNewAI(player, slot.GetAITemplate());

                // For example, an AI named "Bot" on team class 3 becomes "Bot-3".
                player.Name = ai.GetName()+"-"+(int)player.GetTeam().TeamClass;
            }
        }

        //Map setting
        if (createStartObjects)
        {
            foreach (SpawnPoint point in map.GetSpawnPoints())
                point.CreateStartObject();
        }

        //game start
        SpawnLevelStartLayouts();
        // The level is marked started only after players, map and layouts are set up; from then on
        // the lobby edits above are ignored.
        GetCurrentLevel().SetIsStarted(true);
        OnNewGameLevelStarted?.Invoke();

        return true;
    }

    /// <summary>
    /// The map, creation areas, statistics, AI and players are cleared even when there is no level,
    /// and false is returned only in that case. The level object itself stays, with IsStarted
    /// false, so StartNewGameLevel accepts it again.
    /// </summary>
    public bool ClearGameLevel()
    {
        MapController.Instance.DestroyCurrentMap();

        ObjectCreationAreaController.Instance.DestroyAllAreas();
        StatisticController.Instance.ClearStatistic();
        AIController.Instance.DestroyAll();
        PlayerController.Instance.RemoveAll();

        if (_currentLevel == null)
            return false;


        _currentLevel.SetIsStarted(false);

        OnGameLevelCleared?.Invoke();

        return true;
    }

    /// <summary>
    /// Opened and Closed remove any player from the slot. AI puts a fresh non-local AI player in,
    /// replacing any current one. Player leaves the slot unchanged. Nothing happens without a
    /// current level.
    /// </summary>
    private void UpdateSlotStatusData(SlotData slot)
    {
        if (GetCurrentLevel() == null)
            return;

        switch (slot.GetStatus())
        {
            case SlotStatus.Opened:

                if (slot.GetPlayer() != null)
                    slot.SetPlayer(null);

            break;

            case SlotStatus.Closed:

                if (slot.GetPlayer() != null)
                    slot.SetPlayer(null);

            break;

            case SlotStatus.AI:

                slot.SetPlayer(new Player(PlayerControlType.AI, false, PlayerState.WaitForPlay));

            break;

            case SlotStatus.Player:

            break;
        }
    }

}
