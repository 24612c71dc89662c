/*
 * Per-level settings component that sits next to a GameControllerBase. It combines inspector
 * values with a mutable list of slots, each holding a status, a player and a team. SwapSlots,
 * SetAILevel and SetMapSize do nothing unless _canModify is set. Slot changes raise OnSlotsUpdated
 * and map size changes raise OnMapSizeUpdated. Teams come from TeamController.Instance, and
 * UpdateAndFixTeams moves any slot sharing a team class onto an unused team. A level is ready once
 * it has map data and enough AI or Player slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(GameControllerBase))]
public class LevelData : OverridableMonoBehaviour
{
    [SerializeField] private LevelType _type;
    [SerializeField] private int _number;
    [SerializeField] private LocalizedString str_name;
    [SerializeField] private LocalizedString str_description;
    [SerializeField] private Sprite _icon;
    [SerializeField] private List<PhysicObject> _startObjectLayouts = new List<PhysicObject>();
    [SerializeField] private int _baseScoreReward;
    [SerializeField] private int _minBusySlotsToStart = 2;
    [SerializeField] private bool _showDecriptionOnStart;
    [SerializeField] private MapData _mapData;
    [SerializeField] private PlayerConfig _generalPlayerConfig;
    [SerializeField] private bool _useGeneralPlayerConfig;
    [SerializeField] private AILevel _aiLevel;
    [SerializeField] private List<SlotData> _slotsData = new List<SlotData>();
    [SerializeField] private bool _standartGameMode;
    [SerializeField] private bool _canModify;
    
    /// <summary>
    /// These events are static, so subscribers hear updates from every LevelData instance.
    /// </summary>
    public static event Action<LevelData> OnMapSizeUpdated;
    public static event Action<LevelData> OnSlotsUpdated;

    private GameControllerBase _game;
    private bool _isStarted;

    public GameControllerBase Game()
    {
        // The component is looked up once and cached; RequireComponent ensures one exists on the
        // same object.
        if (_game == null) _game = GetComponent<GameControllerBase>();
        return _game;
    }

    public bool IsStarted
    {
        get
        {
            return _isStarted;
        }
    }
    
    public bool IsStandartGameMode
    {
        get
        {
            return _standartGameMode;
        }
    }
    
    public bool UseGeneralPlayerConfig
    {
        get
        {
            return _useGeneralPlayerConfig;
        }
    }
    
    public bool ShowDescriptionOnStart => _showDecriptionOnStart;
    
    public bool CanEdit => _canModify;

    public string GetName() => str_name.GetText();
    
    public string GetDescription() => str_description.GetText();
    
    public Sprite GetIcon() => _icon;
    
    public int GetBaseScoreReward() => _baseScoreReward;
    
    public LevelType GetLevelType() => _type;
    
    public PlayerConfig GetGeneralPlayerConfig() => _generalPlayerConfig;
    
    public int GetMinBusySlotsToStart() => _minBusySlotsToStart;
    
    public int GetNumber() => _number;
    
    public List<PhysicObject> GetStartLayouts() => _startObjectLayouts;

    public int GetSlotsCount() => _slotsData.Count;

    public int GetBusySlotsCount()
    {
        int result = 0;
        foreach (var slotData in _slotsData)
        {
            // Only AI and Player slots are busy; Opened and any other status are not counted.
            if (slotData.GetStatus() == SlotStatus.AI || slotData.GetStatus() == SlotStatus.Player) result += 1;
        }
        return result;
    }

    public AILevel GetAILevel() => _aiLevel;
    
    public MapData GetMapData() => _mapData;
    
    public List<SlotData> GetSlotsData() => _slotsData;

    public bool ContainsBots()
    {
        foreach (var slotData in _slotsData)
        {
            if (slotData.GetStatus() == SlotStatus.AI) return true;
        }
        return false;
    }
    
    public bool IsReady()
    {
        // For example, with a minimum of 2, one Player slot plus one AI slot makes the level ready
        // if map data is set.
        if (GetMapData() == null || GetBusySlotsCount() < GetMinBusySlotsToStart())
        {
            return false;
        }
        return true;
    }

    public SlotData GetSlotByTeam(Team team)
    {
        foreach (var slot in GetSlotsData())
        {
            // Matches by TeamClass, not by reference. A slot with no team matches none; a null team
            // argument throws.
            if (slot.GetTeam() != null && slot.GetTeam().TeamClass == team.TeamClass) return slot;
        }
        return null;
    }
    
    public SlotData GetLocalPlayerSlot()
    {
        foreach (var slot in GetSlotsData())
        {
            if (slot.GetPlayer() != null && slot.GetPlayer().IsLocal) return slot;
        }
        return null;
    }
    
    public SlotData GetSlotWithCurrentPlayer(Player player)
    {
        if (player == null ) return null;
        foreach (var slot in GetSlotsData())
        {
            // Matches by GetHashCode rather than by reference.
            if (slot.GetPlayer() != null && slot.GetPlayer().GetHashCode() == player.GetHashCode()) return slot;
        }
        return null;
    }
    
    public SlotData GetSlot(int number)
    {
        // Numbers are 1-based. With 3 slots, GetSlot(3) returns index 2 and GetSlot(4) returns
        // null. A number of 0 or below reaches a negative index and throws.
        if (GetSlotsCount() < number) return null;
        return _slotsData[number - 1];
    }
    
    /// <summary>
    /// Returns the first team, in TeamController order, whose class no slot holds. Returns null
    /// when every team is taken or no controller exists.
    /// </summary>
    public Team GetNearestFreeTeam()
    {
        TeamController teamController = TeamController.Instance;
        if (teamController == null) return null;
        for (int i = 0; i < teamController.GetTeams().Count; i++)
        {
            var team = teamController.GetTeams()[i];
            
            if (GetSlotByTeam(team) == null)
                return team;
        }
        return null;
    }
    
    public int GetPlayersCount()
    {
        int result = 0;
        foreach (var slot in GetSlotsData())
        {
            if (slot.GetPlayer() != null) result++;
        }
        return result;
    }
    
    public void SetLocalPlayerToSlot(SlotData slot)
    {
        SlotData localPlayerSlot = GetLocalPlayerSlot();
        // With no local player yet, a new local human player is put into the given slot. Otherwise
        // the local player's slot is swapped with it, which does nothing when editing is off.
        if (localPlayerSlot == null) slot.SetPlayer(new Player(PlayerControlType.Human, true, PlayerState.WaitForPlay));
        else
        {
            SwapSlots(localPlayerSlot, slot);
        }
    }
    
    /// <summary>
    /// Only players and statuses trade places; each slot keeps its team.
    /// </summary>
    public void SwapSlots(SlotData slot1, SlotData slot2)
    {
        if (!CanEdit) return;
        SlotStatus prevSlotStatus = slot1.GetStatus();
        Player prevPlayer = slot1.GetPlayer();
                
        slot1.SetPlayer(slot2.GetPlayer());
        slot1.SetStatus(slot2.GetStatus());
        slot2.SetPlayer(prevPlayer);
        slot2.SetStatus(prevSlotStatus);
        Debug.Log("prev slot status: " + slot1.GetStatus() + "; newLocalPlayerSlot status: " + slot2.GetStatus());
    }
    
    public void SetAILevel(AILevel level)
    {
        if (!CanEdit) return;
        Debug.Log("set ai level to: " + level);
        _aiLevel = level;
    }
    
    public void SetMapSize(MapSizeData data, bool updateSlotsCount = true, bool updateMaxPlayers = true)
    {
        if (!CanEdit) return;
        if (GetMapData() == null) return;
        // Order matters: the size is applied first, then optionally the player count from the
        // size's maximum. Rebuilding the slots reads that count, and the rebuild discards the
        // current slots.
        GetMapData().SetSizeData(data);
        if (updateMaxPlayers) GetMapData().SetPlayersCount(data.GetMaxPlayers());
        if (updateSlotsCount) UpdateSlotsCount();
        OnMapSizeUpdated?.Invoke(this);
    }
    
    public SlotData AddPlayerToFreeSlot(Player player)
    {
        // If no slot is Opened, nothing is assigned, the event still fires and null is returned.
        SlotData slot = GetNearestFreeSlot();
        if (slot != null) slot.SetPlayer(player);
        OnSlotsUpdated?.Invoke(this);
        return slot;
    }
    
    /// <summary>
    /// Slots are scanned in list order. When a slot holds a real team class, every other slot with
    /// the same class gets the nearest free team. Slots with no team or NoSelect also get one. For
    /// example, slots A and B both Red, with Red and Blue available: at A, B moves to Blue.
    /// </summary>
    public void UpdateAndFixTeams()
    {
        foreach (var slotData in GetSlotsData())
        {
            if (slotData.GetTeam() != null &&
                slotData.GetTeam().TeamClass != TeamClass.NoSelect)
            {
                foreach (var sd in GetSlotsData())
                {
                    // Reassigned teams may be null once free teams run out; such a slot is skipped.
                    if (sd.GetTeam() != null && sd.GetTeam().TeamClass != TeamClass.NoSelect && sd != slotData
                                                                     && sd.GetTeam().TeamClass ==
                                                                     slotData.GetTeam().TeamClass)
                        sd.SetTeam(GetNearestFreeTeam());
                }
            }
            else
                slotData.SetTeam(GetNearestFreeTeam());

        }
    }
    
    public void SetTeam(SlotData slot, Team team)
    {
        // Because the earlier slot keeps a shared class, setting a later slot to a team an earlier
        // slot holds moves the later slot on. Example: slots [A Red, B Blue]; SetTeam(B, Red)
        // leaves B on Blue.
        slot.SetTeam(team);
        UpdateAndFixTeams();
    }
    
    public SlotData GetNearestFreeSlot()
    {
        if (GetSlotsData() == null) return null;
        foreach (var slot in GetSlotsData())
        {
            if (slot.GetStatus() == SlotStatus.Opened) return slot;
        }
        return null;
    }
    
    public void RemoveSlot(SlotData slot)
    {
        if (GetSlotsData().Contains(slot)) GetSlotsData().Remove(slot);
        OnSlotsUpdated?.Invoke(this);
    }
    
    public void RemoveAllSlots()
    {
        GetSlotsData().Clear();
    }
    
    /// <summary>
    /// Builds one Opened slot per map player, giving slot i the i-th team when there is one. With
    /// players, the first is the local human and the rest are AI. Each player goes to the slot
    /// GetNearestFreeSlot returns, and each addition raises OnSlotsUpdated.
    /// </summary>
    public void CreateNewStandartSlots(bool withPlayers = true)
    {
        if (GetMapData() == null) return;
        List<Team> teams = TeamController.Instance.GetTeams();
        // This assigns a new list, so a list obtained earlier from GetSlotsData no longer reflects
        // the level's slots.
        _slotsData = new List<SlotData>();
            
        for (int i = 0; i < GetMapData().GetPlayersCount(); i++)
        {
            SlotData slot = new SlotData(SlotStatus.Opened);
            if (teams.Count > i)
            {
                var team = teams[i];
                slot.SetTeam(team);
            }
            _slotsData.Add(slot);
            
            if (withPlayers)
            {
                Player player;
                if (i == 0) player = new Player(PlayerControlType.Human, true, PlayerState.WaitForPlay);
                else player = new Player(PlayerControlType.AI, false, PlayerState.WaitForPlay);
                player.SetState(PlayerState.WaitForPlay);
                AddPlayerToFreeSlot(player);
            }
        }
        OnSlotsUpdated?.Invoke(this);
    }
    
    public void UpdateSlotsCount()
    {
        // Always rebuilds with players, so OnSlotsUpdated fires once more than in a plain
        // CreateNewStandartSlots call.
        CreateNewStandartSlots();
        OnSlotsUpdated?.Invoke(this);
    }
    
    public void SetIsStarted(bool value)
    {
        _isStarted = value;
        // The flag is forced false whenever map data or the slot list is missing, whatever value
        // was passed.
        if (GetMapData() == null || GetSlotsData() == null)
        {
            _isStarted = false;
        }
    }
}
