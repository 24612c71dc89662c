/*
 * Holds the inspector-configured team list and looks teams up by class, numeric class id or Id,
 * each a linear scan returning the first match or null.
 */
using System.Collections.Generic;
using UnityEngine;
public class TeamController : ControllerBase
{
	public static TeamController Instance { get; protected set; }

	[SerializeField] private List<Team> _teams = new List<Team>();

	public List<Team> GetTeams() { return _teams; }

	public Team GetTeam(TeamClass teamClass)
	{
		foreach (Team t in _teams)
		{
			if (t.TeamClass == teamClass)
			{
				return t;
			}
		}

		return null;
	}

	public Team GetTeamByTeamClassId(short id)
	{
		foreach (Team t in _teams)
		{
			if ((short)t.TeamClass == id)
			{
				return t;
			}
		}

		return null;
	}

	public Team GetTeam(int id)
	{
		foreach (Team t in _teams)
		{
			if (t.Id == id)
			{
				return t;
			}
		}

		return null;
	}

	/// <summary>
	/// Builds a fresh Team for teamClass, keeping only the friend zone of the passed team and
	/// taking colour and selectability from the configured team; with no instance or no match, the
	/// colour stays default and selectable is false.
	/// </summary>
	public static Team UpdateTeam(TeamClass teamClass, Team team)
	{
		// Copy friend zone
		int zone = team.GetFriendZone();

		// Copy default configuration
		Team defTeam = Instance?.GetTeam(teamClass);
		bool select = defTeam != null && defTeam.IsSelectable();

		team = new Team(teamClass);
		if (defTeam != null)
			team.SetColor(defTeam.GetColor());
		team.SetIsSelectable(select);
		team.SetFriendZone(zone);

		return team;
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
}
