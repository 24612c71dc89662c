/*
 * Accumulates per-team match statistics from gameplay events and turns them into a score and
 * duration when a game ends. ConnectToEvents wires the handlers: game start rebuilds the table
 * keyed by TeamClass, while kill, damage, absorption, spawn and energy events bump counters on the
 * acting team's entry and raise OnUpdateStatistic. Game end stamps end times and scores on every
 * entry. Events that arrive before a game start, or for a team with no entry, are dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatisticController : ControllerBase
{
	public static StatisticController Instance { get; protected set; }

		/// <summary>
		/// Multiplier applied in CalculateScore.
		/// </summary>
		[SerializeField] private float _scoreFactor = 777;

	/// <summary>
	/// One entry per team class; a second player of the same team shares the first player's entry.
	/// </summary>
	private Dictionary<TeamClass, PlayerStatistic> _stats = new Dictionary<TeamClass, PlayerStatistic>();

	#region Methods

	public PlayerStatistic GetStatistic(TeamClass teamClass)
	{
		return _stats.ContainsKey(teamClass) ? _stats[teamClass] : null;
	}

	/// <summary>
	/// Linear search by the entry's stored player; returns null for a player whose team entry was
	/// created for a teammate.
	/// </summary>
	public PlayerStatistic GetStatistic(Player player)
	{
		foreach (var pair in _stats)
		{
			if (pair.Value.player == player)
				return pair.Value;
		}

		return null;
	}

	private void CreateNewStats()
	{
		// Replaces rather than clears the dictionary, so references to earlier PlayerStatistic
		// objects keep their values.
		_stats = new Dictionary<TeamClass, PlayerStatistic>();

		List<Player> players = PlayerController.Instance.GetPlayersList();
		foreach (Player p in players)
		{
			if (_stats.ContainsKey(p.GetTeam().TeamClass))
				continue;

			PlayerStatistic stats = new PlayerStatistic(p);
			// Start time is Time.time truncated to whole seconds.
			stats.startTime = (int)Time.time;
			_stats.Add(p.GetTeam().TeamClass, stats);
		}
	}

	public void ClearStatistic()
	{
		_stats = new Dictionary<TeamClass, PlayerStatistic>();
	}

	private void UpdateRating()
	{
		// Exact type comparison: only a RatingGameController itself, not a subclass, updates the
		// rating, and a missing game controller also returns.
		if (GameControllerBase.Instance?.GetType() != typeof(RatingGameController))
			return;

		RatingGameController ratingGame = GameControllerBase.Instance as RatingGameController;

		Player localPlayer = PlayerController.Instance.GetLocalPlayer();
		if (localPlayer == null)
			return;

		PlayerStatistic localStat = GetStatistic(localPlayer);
		if (localStat == null)
			return;

		localStat.SetRating(ratingGame.CalculateRating());
	}

	private void UpdateKillEvent(PhysicObject killer, PhysicObject victim, ObjectKillType killType)
	{
		if (killer == null || victim == null)
			return;

		// Credit goes to the killer's team; only kills of another team's Star or StarGiant are
		// counted, but the update event fires for every kill whose killer team has an entry.
		PlayerStatistic stat = GetStatistic(killer.team.TeamClass);
		if (stat == null)
			return;

		if (killer.team.TeamClass != victim.team.TeamClass)
		{
			switch (victim.Type)
			{
				case PlayObjectType.Star:
					stat.dwarfsDestroyed++;
					break;
				case PlayObjectType.StarGiant:
					stat.giantsDestroyed++;
					break;
			}
		}

		OnUpdateStatistic?.Invoke(stat);
	}

	private void UpdateGetDamageEvent(DamageData data)
	{
		if (data.sender == null)
			return;

		PlayerStatistic stat = GetStatistic(data.sender.team.TeamClass);
		if (stat == null)
			return;

		// Only damage dealt to another team is added, truncated to int; same-team hits still raise
		// the update event.
		if (data.sender.team.TeamClass != data.receiver.team.TeamClass)
		{
			stat.totalTakeDamage += (int)data.totalDamage;
		}

		OnUpdateStatistic?.Invoke(stat);
	}

	private void UpdateAbsorbtionEvent(AbsorbtionData data)
	{
		if (data.absorber == null)
			return;

		PlayerStatistic stat = GetStatistic(data.absorber.team.TeamClass);
		if (stat == null)
			return;

		// Same rule for absorption: mass taken from another team's object is added, truncated to
		// int.
		if (data.absorber.team.TeamClass != data.donar.team.TeamClass)
		{
			stat.totalTakeAbsorb += (int)data.lastAbsorbedMass;
		}

		OnUpdateStatistic?.Invoke(stat);
	}

	private void UpdateDecreaseEnergyEvent(Player player, int energy)
	{
		// Looked up by player, so energy spent by a player without their own entry is ignored.
		PlayerStatistic stat = GetStatistic(player);
		if (stat == null)
			return;

		stat.totalUsedEnergy += energy;

		OnUpdateStatistic?.Invoke(stat);
	}

	private void UpdateCreateNewObjectEvent(PhysicObject obj)
	{
		PlayerStatistic stat = GetStatistic(obj.team.TeamClass);
		if (stat == null)
			return;

		switch (obj.Type)
		{
			case PlayObjectType.Star:
				stat.dwarfsCreated++;
				break;
			case PlayObjectType.StarGiant:
				stat.giantsCreated++;
				break;
			case PlayObjectType.BlackHole:
				stat.holesCreated++;
				break;
		}

		OnUpdateStatistic?.Invoke(stat);
	}

	public event Action<PlayerStatistic> OnUpdateStatistic;
	public static event Action<PlayerStatistic> OnLocalPlayerStatisticCalculated;

	public int CalculateScore(PlayerStatistic statistic)
	{
		if (statistic == null)
			return 0;

		// The sum is cast to float before dividing, and the +1 keeps zero energy from dividing by
		// zero. Example: damage 100, absorb 9, energy 9, factor 777 gives (100 + 10*4) / 10 * 777
		// = 10878.
		float score = (float)(statistic.totalTakeDamage + (1 + statistic.totalTakeAbsorb) * 4) / (statistic.totalUsedEnergy + 1) * _scoreFactor;
		return (int)score;
	}

	public int CalculateTime(PlayerStatistic statistic)
	{
		if (statistic == null)
			return 0;

		// Difference of whole-second stamps; meaningful only after CalculateAllStats has set
		// endTime.
		return statistic.endTime - statistic.startTime;
	}

	public void CalculateAllStats()
	{
		foreach (var pair in _stats)
		{
			PlayerStatistic stat = pair.Value;
			stat.endTime = (int)Time.time;
			// Each entry's end time, duration and score are fixed here; only entries whose player
			// is local raise the static OnLocalPlayerStatisticCalculated.
			stat.totalTime = stat.endTime - stat.startTime;
			stat.totalScore = CalculateScore(stat);
			if (stat.player.IsLocal)
				OnLocalPlayerStatisticCalculated?.Invoke(stat);
		}
	}

	private void UpdateNewRecordEvent()
	{
		PlayerStatistic localStat = GetStatistic(PlayerController.Instance.GetLocalPlayer());
		if (localStat == null)
			return;

		localStat.SetIsNewRecord(true);
	}

	#endregion

	#region MonoBehaviour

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
	#endregion

	#region Network and Event
	protected override void ConnectToEvents()
	{
		GameControllerBase.OnGameStarted += CreateNewStats;
		GameControllerBase.OnGameEnded += CalculateAllStats;
		RatingGameController.OnUpdatePlayerUsedEnergy += UpdateRating;
		RatingGameController.OnNewRatingRecord += UpdateNewRecordEvent;

		PhysicObject.OnKilled += UpdateKillEvent;
		PhysicObject.OnGetDamage += UpdateGetDamageEvent;
		PhysicObject.OnAbsorbed += UpdateAbsorbtionEvent;
		Spawner.OnSpawnNewPhysicObject += UpdateCreateNewObjectEvent;
		// The energy subscription is skipped when EnergyController has no instance at connect
		// time, and energy counts are then never received.
		if (EnergyController.Instance != null)
		{
			EnergyController.Instance.OnDecreasePlayerEnergy += UpdateDecreaseEnergyEvent;
		}

		base.ConnectToEvents();
	}

	protected override void DisconnectFromEvents()
	{
		GameControllerBase.OnGameStarted -= CreateNewStats;
		GameControllerBase.OnGameEnded -= CalculateAllStats;
		RatingGameController.OnUpdatePlayerUsedEnergy -= UpdateRating;
		RatingGameController.OnNewRatingRecord -= UpdateNewRecordEvent;

		PhysicObject.OnKilled -= UpdateKillEvent;
		PhysicObject.OnGetDamage -= UpdateGetDamageEvent;
		PhysicObject.OnAbsorbed -= UpdateAbsorbtionEvent;
		Spawner.OnSpawnNewPhysicObject -= UpdateCreateNewObjectEvent;
		if (EnergyController.Instance != null)
		{
			EnergyController.Instance.OnDecreasePlayerEnergy -= UpdateDecreaseEnergyEvent;
		}

		base.DisconnectFromEvents();
	}
	#endregion
}
