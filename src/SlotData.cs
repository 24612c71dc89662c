/*
 * A slot holds a team, a player config, AI settings and an optional player, and it pushes its
 * config and team onto that player whenever the player is set. Its status follows the occupant:
 * the control type maps to AI or Player, and an empty slot reopens unless it is closed. Changes to
 * status, team and player raise static events that pass the slot.
 */
using UnityEngine;
using System;

/// <summary>
/// Слот, в котором хранится информация о слоте. Слот - место для хранения игроков/ботов.
/// Слоты используются в расстановке игроков в сцене и в комплектации боев
/// </summary>
[Serializable]
public class SlotData
{
    public static event Action<SlotData> OnUpdateStatus;
    public static event Action<SlotData> OnUpdatePlayer;
    public static event Action<SlotData> OnUpdateTeam;


    [SerializeField]
    // статус слота
    private SlotStatus _status = SlotStatus.Opened;
    [SerializeField]
    // команда слота
    private Team _team = Team.NoSelect;
    [SerializeField]
    // описательный конфиг игрока
    private PlayerConfig _playerConfig = PlayerConfig.Standart;
    [SerializeField]
    // игрок )
    private Player _player;
    [SerializeField]
    // шаблон AI
    private AIBase _aiTemplate;
    [SerializeField]
    // уровень AI
    private AILevel _aiLevel = AILevel.Easy;

    // конструктор
    public SlotData( SlotStatus status = SlotStatus.Opened)
    {
        // Status already starts as Opened, so constructing an Opened slot raises no event, while
        // any other status raises OnUpdateStatus.
        SetStatus(status);
    }

    #region API
    public SlotStatus GetStatus()
    {
        return _status;
    }
    public Team GetTeam()
    {
        return _team;
    }
    public PlayerConfig GetPlayerConfig()
    {
        return _playerConfig;
    }
    public Player GetPlayer()
    {
        return _player;
    }
    public AIBase GetAITemplate()
    {
        return _aiTemplate;
    }
    public AILevel GetAILevel()
    {
        return _aiLevel;
    }
    public void SetAILevel(AILevel aiLevel)
    {
        _aiLevel = aiLevel;
    }

    public void SetStatus(SlotStatus status)
    {
        if (_status != status)
        {
            _status = status;

            if (OnUpdateStatus != null)
                OnUpdateStatus(this);
        }
    }
    public void SetTeam(Team team)
    {
        // Only a different team class counts as a change, and the stored team comes from
        // TeamController.UpdateTeam given the new class and the old team.
        if (team.TeamClass != _team.TeamClass)
        {
            _team = TeamController.UpdateTeam( team.TeamClass, _team);

            if (OnUpdateTeam != null)
                OnUpdateTeam(this);
        }
    }
    public void SetPlayerConfig(PlayerConfig config)
    {
        _playerConfig = config;
    }

    public void SetPlayer(Player player)
    {
        // Order matters here: config and team are copied onto the player before status is derived
        // from its control type. With a player set, OnUpdatePlayer can fire three times in one
        // call.
        _player = player;

        UpdatePlayerConfig();
        UpdatePlayerTeam();

        UpdateStatus();

        Debug.Log("SetPlayer: player name - " + (player != null ? player.Name : "null") );

        if (OnUpdatePlayer == null)
            return;

        OnUpdatePlayer(this);
    }
    public void UpdatePlayerTeam()
    {
        if (_player != null)
        {
            _player.SetTeam(TeamController.UpdateTeam( GetTeam().TeamClass, GetTeam()) );

            if (OnUpdatePlayer == null)
                return;

            OnUpdatePlayer(this);
        }
    }
    public void UpdatePlayerConfig()
    {
        if (_player != null)
        {
            _player.SetConfig(GetPlayerConfig());

            if (OnUpdatePlayer == null)
                return;

            OnUpdatePlayer(this);
        }
    }

    public SlotData Clone( )
    {
        // This is a shallow copy, so the clone shares the same Player and other reference fields.
        return (SlotData)this.MemberwiseClone();
    }
    #endregion

    public void UpdateStatus()
    {
        if(_player == null)
        {
            // Assigned directly, so reopening an empty slot raises no OnUpdateStatus, and a closed
            // slot stays closed.
            if (_status != SlotStatus.Closed)
                _status = SlotStatus.Opened;
        }
        else
        {
            // Control types other than AI and Human leave the status as it was.
            switch(_player.GetControl())
            {
                case PlayerControlType.AI:
                    {
                        SetStatus(SlotStatus.AI);
                        break;
                    }
                case PlayerControlType.Human:
                    {
                        SetStatus(SlotStatus.Player);
                        break;
                    }
            }
        }
    }

}
