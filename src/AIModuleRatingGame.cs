/*
 * Drives an AI opponent that, on a repeating timer, decides at random whether to throw small
 * stars, average stars and black holes at the local player's generators. The number thrown of each
 * kind grows the longer the timer coroutine runs. UpdateAITimer keeps all running state as
 * coroutine locals. For each attack, SelectObjectToLaunch may refuse for lack of energy,
 * GetPlayerRandomGenerator picks a target, GetRandomLaunchPosition picks a start point outside the
 * map, and LaunchSelectedObject fires toward the target. The launch methods return silently
 * whenever any of these steps yields null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIModuleRatingGame : AILevelModuleBase
{
	/// <summary>
	/// Launch distance from the map centre, given as multiples of the map radius;
	/// GetLaunchRandomDistance draws a value between the min and the max.
	/// </summary>
	[SerializeField] float _launchDistanceFromCentrRateMin = 1.5f;
	[SerializeField] float _launchDistanceFromCentrRateMax = 2f;
	[SerializeField] float _launchMaxAngle = 15f;
	/// <summary>
	/// Attack chances are percentages compared with an integer roll of 0 to 99, so a value of 80
	/// passes on 81 of the 100 possible rolls.
	/// </summary>
	[SerializeField] float _attackSmallStarChance = 80f;
	[SerializeField] float _attackAverageStarChance = 30f;
	[SerializeField] float _attackBlackHole = 5f;
	/// <summary>
	/// Game seconds after which the number thrown per successful attack rises by one, for each
	/// kind; the StartCount fields below give the first counts.
	/// </summary>
	[SerializeField] float _upSmallStarCountTime = 60f;
	[SerializeField] float _upAverageStarCountTime = 120f;
	[SerializeField] float _upBlackHoleCountTime = 180f;
	[SerializeField] int _smallStarsStartCount = 1;
	[SerializeField] int _averageStarsStartCount = 1;
	[SerializeField] int _blackHolesStartCount = 1;

	public bool AttackSmallStar()
	{
		return Random.Range(0, 100) <= _attackSmallStarChance;
	}

	public bool AttackAverageStar()
	{
		return Random.Range(0, 100) <= _attackAverageStarChance;
	}

	public bool AttackBlackHole()
	{
		return Random.Range(0, 100) <= _attackBlackHole;
	}

	public float GetLaunchRandomAngle()
	{
		return Random.Range(-_launchMaxAngle, _launchMaxAngle);
	}

	public Vector2 GetRandomLaunchPosition()
	{
		// Returns Vector2.zero when there is no map or no spawn point, so callers then get the
		// world origin as the launch point.
		Map map = MapController.Instance.GetCurrentMap();
		if (map == null) {
			return Vector2.zero;
		}
		SpawnPoint spawnPoint = map.GetSpawnPoint(AiBase.GetPlayer());
		if (spawnPoint == null) {
			return Vector2.zero;
		}
		// Points from the map centre toward the AI player's spawn point and turns by up to
		// ±_launchMaxAngle degrees; with radius 10 and rates 1.5 to 2, the point lies 15 to 20
		// units from the centre on that side.
		Vector2 dir = (spawnPoint.transform.position - map.Centr).normalized;
		dir = (Vector2)MathExt.RotateVector2(dir, GetLaunchRandomAngle());
		Vector2 position = dir * GetLaunchRandomDistance() + (Vector2)map.Centr;
		return position;
	}

	public float GetLaunchRandomDistance()
	{
		Map map = MapController.Instance.GetCurrentMap();
		if (map == null) {
			return 0f;
		}
		// Scales the random rate by the current map radius, and returns 0 when there is no map.
		return Random.Range(_launchDistanceFromCentrRateMin, _launchDistanceFromCentrRateMax) * map.Radius;
	}

	public PhysicObject GetPlayerRandomGenerator()
	{
		Player localPlayer = PlayerController.Instance.GetLocalPlayer();
		if (localPlayer == null) {
			return null;
		}
		// GetEnemyGenerators gives the giants of the player on the given team: the local player's own.
		List<PhysicObject> generators = GetEnemyGenerators(localPlayer.GetTeam());
		if (generators == null || generators.Count == 0) {
			return null;
		}
		// Integer Random.Range leaves out its upper bound, so the index is always within the list.
		int index = Random.Range(0, generators.Count);
		return generators[index];
	}

	public CreatableObjectData SelectObjectToLaunch(string name)
	{
		Player player = AiBase.GetPlayer();
		CreatableObjectData data = player.GetConfig().GetCreatableObjectsTemplate().GetObject(name);
		// Affordability is checked only when UseEnergy is set; otherwise any object from the
		// template is selected.
		if (UseEnergy && !player.CanCreateObject(data)) {
			return null;
		}
		// The choice is stored on the player before returning, and each launch method calls this
		// before LaunchSelectedObject.
		player.SelectedObjectToLaunch = data;
		return data;
	}

	public void LaunchSmallStarToPlayer()
	{
		CreatableObjectData data = SelectObjectToLaunch(_starSmallName);
		if (data == null) {
			return;
		}
		PhysicObject generator = GetPlayerRandomGenerator();
		if (generator == null) {
			return;
		}
		// Stars are thrown at their maximum impulse, aimed from the random launch point at the
		// chosen generator's current position.
		float impulse = data.maxLaunchImpulse;
		Vector2 position = GetRandomLaunchPosition();
		Vector2 dir = ((Vector2)generator.transform.position - position).normalized;
		LaunchSelectedObject(position, dir, impulse);
	}

	public void LaunchAverageStarToPlayer()
	{
		CreatableObjectData data = SelectObjectToLaunch(_starAverageName);
		if (data == null) {
			return;
		}
		PhysicObject generator = GetPlayerRandomGenerator();
		if (generator == null) {
			return;
		}
		float impulse = data.maxLaunchImpulse;
		Vector2 position = GetRandomLaunchPosition();
		Vector2 dir = ((Vector2)generator.transform.position - position).normalized;
		LaunchSelectedObject(position, dir, impulse);
	}

	public void LaunchBlackHoleToPlayer()
	{
		CreatableObjectData data = SelectObjectToLaunch(_blackHole);
		if (data == null) {
			return;
		}
		PhysicObject generator = GetPlayerRandomGenerator();
		if (generator == null) {
			return;
		}
		// Black holes take a random impulse from their data instead of the maximum.
		float impulse = data.GetRandomImpulse();
		Vector2 position = GetRandomLaunchPosition();
		Vector2 dir = ((Vector2)generator.transform.position - position).normalized;
		LaunchSelectedObject(position, dir, impulse);
	}

	protected override IEnumerator UpdateAITimer()
	{
		Debug.Log("start UpdateAITimer...1");
		// Every timer here counts down by Time.deltaTime times PhysicsController.TimeFactor, so
		// all the periods run on the same scaled game time.
		float attackEnemyTime = GetTryAttackEnemyTime(true);
		float smallStarsCount = _smallStarsStartCount;
		float averageStarsCount = _averageStarsStartCount;
		float blackHolesCount = _blackHolesStartCount;
		float upSmallStarCountTimeLeft = _upSmallStarCountTime;
		float upAverageStarCountTimeLeft = _upAverageStarCountTime;
		float upBlackHoleCountTimeLeft = _upBlackHoleCountTime;
		while (_timerIsStarted) {
			upSmallStarCountTimeLeft -= Time.deltaTime * PhysicsController.TimeFactor;
			upAverageStarCountTimeLeft -= Time.deltaTime * PhysicsController.TimeFactor;
			upBlackHoleCountTimeLeft -= Time.deltaTime * PhysicsController.TimeFactor;
			// An elapsed period resets to the full interval without carrying over the overshoot,
			// so each count rises at most once per frame. With the default periods, after 130 game
			// seconds the counts are 3 small stars, 2 average stars and 1 black hole.
			if (upSmallStarCountTimeLeft <= 0f) {
				upSmallStarCountTimeLeft = _upSmallStarCountTime;
				smallStarsCount++;
			}
			if (upAverageStarCountTimeLeft <= 0f) {
				upAverageStarCountTimeLeft = _upAverageStarCountTime;
				averageStarsCount++;
			}
			if (upBlackHoleCountTimeLeft <= 0f) {
				upBlackHoleCountTimeLeft = _upBlackHoleCountTime;
				blackHolesCount++;
			}
			// The check runs before this frame's decrement, so each new interval from
			// GetTryAttackEnemyTime is waited out in full before the next roll.
			if (attackEnemyTime <= 0f) {
				attackEnemyTime = GetTryAttackEnemyTime(true);
				if (_createAttackObjects) {
					// Each kind rolls on its own, so one attack tick may throw none, one, two or
					// all three kinds, each as many times as its current count.
					if (AttackSmallStar()) {
						for (int i = 0; i < smallStarsCount; i++) {
							LaunchSmallStarToPlayer();
						}
					}
					if (AttackAverageStar()) {
						for (int i = 0; i < averageStarsCount; i++) {
							LaunchAverageStarToPlayer();
						}
					}
					if (AttackBlackHole()) {
						for (int i = 0; i < blackHolesCount; i++) {
							LaunchBlackHoleToPlayer();
						}
					}
				}
			}
			attackEnemyTime -= Time.deltaTime * PhysicsController.TimeFactor;
			yield return null;
		}
		yield return null;
	}
}
