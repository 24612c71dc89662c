using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The players of the match. Each player owns the objects of its team: they are added when created
/// and taken off when removed.
/// </summary>
public class PlayerController : ControllerBase
{
    public static PlayerController Instance { get; protected set; }

    private List<Player> _players = new List<Player>();

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        PlayObject.OnNewPlayObjectCreated += AddObjectToOwner;
        PlayObject.OnPlayObjectRemoved += RemoveObjectFromOwner;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        PlayObject.OnNewPlayObjectCreated -= AddObjectToOwner;
        PlayObject.OnPlayObjectRemoved -= RemoveObjectFromOwner;
        Instance = null;
    }

    /// <summary>
    /// A player joins the match waiting for play, whatever state a match before left it in.
    /// </summary>
    public void AddNewPlayer(Player player)
    {
        player.SetState(PlayerState.WaitForPlay);
        if (!_players.Contains(player))
            _players.Add(player);
    }

    public void RemoveAll()
    {
        _players = new List<Player>();
    }

    public List<Player> GetPlayersList()
    {
        return _players;
    }

    public Player GetLocalPlayer()
    {
        return _players.Find(p => p.IsLocal);
    }

    public Player GetPlayer(TeamClass teamClass)
    {
        return _players.Find(p => p.GetTeam() != null && p.GetTeam().TeamClass == teamClass);
    }

    public Player GetPlayer(Team team)
    {
        return team == null ? null : GetPlayer(team.TeamClass);
    }

    /// <summary>
    /// The players of the other teams.
    /// </summary>
    public List<Player> GetEnemiesList(Player player)
    {
        return _players.FindAll(p => p.GetTeam().TeamClass != player.GetTeam().TeamClass);
    }

    /// <summary>
    /// The one player still in play once every other is defeated; null while two or more are.
    /// </summary>
    public Player CheckForWinner()
    {
        List<Player> left = _players.FindAll(p => p.GetState() != PlayerState.Defeat && p.GetState() != PlayerState.NotInGame);
        return left.Count == 1 ? left[0] : null;
    }

    private void AddObjectToOwner(PlayObject obj)
    {
        PhysicObject physicObject = obj as PhysicObject;
        Player owner = GetPlayer(obj.team);
        if (physicObject != null && owner != null)
            owner.AddObject(physicObject);
    }

    private void RemoveObjectFromOwner(PlayObject obj)
    {
        foreach (Player player in _players)
            player.RemoveObject(obj.GetHashCode());
    }
}
