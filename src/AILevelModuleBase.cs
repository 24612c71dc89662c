/*
 * Drives a computer player on a repeating schedule. StartAI enables it, can push its energy
 * production factor into the player config, and starts one coroutine that counts down five
 * randomized timers in physics-scaled time. When a timer expires it is re-rolled and, if its flag
 * is set, one action runs: topping up orbits around a generator, placing a new giant-star
 * generator, launching a black hole at a heavy enemy object, attacking an enemy generator, or
 * feeding a damaged generator. Actions pick targets through the query helpers, take a template by
 * name from the player config, set it as the player's selected object, and launch it through
 * EnergyController or ObjectLauncher depending on _useEnergy. StopAI clears the enable flag and
 * stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AIBase))]
public abstract class AILevelModuleBase : OverridableMonoBehaviour
{
    protected AIBase _aiBase;
    /// <summary>
    /// Set by StartAI and cleared by StopAI; UpdateMe returns early while it is false.
    /// </summary>
    protected bool _isEnable;

    /// <summary>
    /// Keeps the coroutine from being started or stopped twice, and is also the coroutine's loop
    /// condition, so clearing it ends the loop.
    /// </summary>
    protected bool _timerIsStarted;
    private Coroutine _updateAITimer;

    [SerializeField]
    protected Sprite _icon;

    /// <summary>
    /// Template names looked up in the player's creatable objects template. The small star feeds
    /// orbits and low recovery and is the default attack object. The average star is the stronger
    /// attack and high recovery. The giant star is a generator, and the black hole is sent at heavy
    /// enemy objects.
    /// </summary>
    [SerializeField]
    protected string _starSmallName = "Star_dwarf_1";

    [SerializeField]
    protected string _starAverageName = "Star_dwarf_2";

    [SerializeField]
    protected string _starGiantName = "Star_giant_1";

    [SerializeField]
    protected string _blackHole = "BlackHole_1";

    /// <summary>
    /// Copied into the player config by UpdateEnergyProduction when StartAI runs with
    /// _aiSetEnergyProduction on.
    /// </summary>
    [SerializeField]
    protected float _energyProductionFactor = 1f;

    [SerializeField]
    protected bool _aiSetEnergyProduction = true;

    /// <summary>
    /// CheckOrbits adds an orbit object when the chosen generator dominates fewer orbits than this.
    /// </summary>
    [SerializeField]
    protected float _minOrbitsByGenerator = 4;

    /// <summary>
    /// TryCreateNewRandomGenerator refuses only when the count exceeds this, so at exactly this
    /// count one more generator can still be made.
    /// </summary>
    [SerializeField]
    protected int _maxGenerators = 10;

    /// <summary>
    /// Each Min/Max pair bounds a Random.Range draw for one countdown in UpdateAITimer, measured in
    /// time scaled by PhysicsController.TimeFactor.
    /// </summary>
    [SerializeField]
    protected float _checkOrbitsTimeMin = 1;
    [SerializeField]
    protected float _checkOrbitsTimeMax = 3;

    [SerializeField]
    protected float _tryCreateGeneratorTimeMin = 10;
    [SerializeField]
    protected float _tryCreateGeneratorTimeMax = 25;

    [SerializeField]
    protected int _findPositionTryCount = 5;

    [SerializeField]
    protected float _tryLaunchBlackHoleToBiggestEnemyGenMin = 15;
    [SerializeField]
    protected float _tryLaunchBlackHoleToBiggestEnemyGenMax = 40;

    [SerializeField]
    protected float _tryAttackEnemyTimeMin = 5;
    [SerializeField]
    protected float _tryAttackEnemyTimeMax = 20;

    /// <summary>
    /// When on, TryCreateNewRandomGenerator replaces its first random point with one from
    /// GetGeneratorRandomRightPoint, which is tried up to the count below.
    /// </summary>
    [SerializeField]
    protected bool _checkGeneratorRigntPoint = true;
    [SerializeField]
    protected int _checkGeneratorRigntPointTryCount = 5;

    /// <summary>
    /// Fraction trimmed from a generator's giant-star area radius when testing spacing; 0.2 keeps
    /// new generators outside 80% of that radius.
    /// </summary>
    [SerializeField]
    protected float _generatorRightPointOffset = 0.2f;

    /// <summary>
    /// Half-width of the random rotation applied to attack directions, drawn in
    /// GetAttackAccuracyOffset.
    /// </summary>
    [SerializeField]
    protected float _attackAccuracyOffset = 5;

    [SerializeField]
    protected float _checkRecoveryGeneratorTimeMin = 5;
    [SerializeField]
    protected float _checkRecoveryGeneratorTimeMax = 15;

    /// <summary>
    /// A generator at or below (100 - this)% of the giant-star template mass is fed by
    /// CheckGeneratorsToRecovery.
    /// </summary>
    [SerializeField]
    protected float _damagePercentToRecoveryGenerator = 25;

    [SerializeField]
    protected float _damagePercentToFullRecoveryGenerator = 75;

    [SerializeField]
    protected int _recoveryGensAtOneTime = 2;

    /// <summary>
    /// With at least this many own generators, TryAttackRandomEnemyGenerator uses the average star
    /// with the percent chance below, instead of the small star.
    /// </summary>
    [SerializeField]
    protected int _minGensToAttackBigStar = 3;

    [SerializeField]
    protected int _chanceToAttackBigStar = 50;

    /// <summary>
    /// These flags gate each timed action; a disabled action's timer still expires and is
    /// re-rolled.
    /// </summary>
    [SerializeField]
    protected bool _createGenerators = true;

    [SerializeField]
    protected bool _createBlackHoles = true;
    
    [SerializeField]
    protected bool _recoveryGenerators = true;

    [SerializeField]
    protected bool _createOrbitObjects = true;

    [SerializeField]
    protected bool _createAttackObjects = true;

    [SerializeField]
    protected bool _attackNearest =  true;

    /// <summary>
    /// Selects the launch path. True checks CanCreateObject and goes through EnergyController,
    /// while false launches through ObjectLauncher with no such check.
    /// </summary>
    [SerializeField]
    protected bool _useEnergy = true;

    /// <summary>
    /// Resolves the required sibling AIBase on first use and caches it.
    /// </summary>
    public AIBase AiBase
    {
        get
        {
            if (_aiBase == null)
            {
                _aiBase = GetComponent<AIBase>();
            }
            return _aiBase;
        }
    }
    public bool IsEnable
    {
        get
        {
            return _isEnable;
        }
    }
    
    public bool UseEnergy
    {
        get
        {
            return _useEnergy;
        }

    }
    
    public Sprite GetIcon()
    {
        return _icon;
    }
    
    public float GetEnergyProductionFactor()
    {
        return _energyProductionFactor;
    }

    public float GetCheckOrbitsTime()
    {
        return Random.Range(_checkOrbitsTimeMin, _checkOrbitsTimeMax);
    }
    public float GetTryCreateGeneratorTime()
    {
        return Random.Range(_tryCreateGeneratorTimeMin, _tryCreateGeneratorTimeMax);
    }
    public float GetTryLaunchBlackHoleToBiggestEnemyGenTime()
    {
        return Random.Range(_tryLaunchBlackHoleToBiggestEnemyGenMin, _tryLaunchBlackHoleToBiggestEnemyGenMax);
    }
    /// <summary>
    /// Example: a draw of 12 with 3 own generators gives 4, so attacks come more often as
    /// generators grow; with none the draw is used as is. Each call with relativeGensCount
    /// enumerates all owned objects.
    /// </summary>
    public float GetTryAttackEnemyTime(bool relativeGensCount = true)
    {
        float time = Random.Range(_tryAttackEnemyTimeMin, _tryAttackEnemyTimeMax);
        if (relativeGensCount)
        {
            float gensCount = GetOwnGenerators().Count;
            time = gensCount == 0 ? time : time / gensCount;
        }
        return time;
    }
    public float GetRecoveryGeneratorsTime()
    {
        return Random.Range(_checkRecoveryGeneratorTimeMin, _checkRecoveryGeneratorTimeMax);

    }

    /// <summary>
    /// Rejects a point inside the trimmed giant-star area of any own generator, and of friendly
    /// players' generators when includeFriends is set. Example: area radius 20 and offset 0.2 give
    /// 16, so a point 15 away fails.
    /// </summary>
    public bool IsRightGeneratorPoint(Vector3 point, bool includeFriends = true)
    {
        // GetOwnGenerators builds a new list, so adding the friends' generators below changes
        // nothing shared.
        List<PhysicObject> playerGens = GetOwnGenerators();
        if (includeFriends) // friends
        {
            foreach (Player player in PlayerController.Instance.GetPlayersList())
            {
                if (player.GetTeam().IsFriend(AiBase.GetPlayer().GetTeam()))
                {
                    List<PhysicObject> friendGens = GetEnemyGenerators(player.GetTeam());
                    for (int i = 0; i < friendGens.Count; i++)
                    {
                        playerGens.Add(friendGens[i]);
                    }
                }
            }
        }

        foreach (PhysicObject ownGen in playerGens)
        {
            ObjectCreator creator = ownGen.gameObject.GetComponent<ObjectCreator>();
            float distance = (ownGen.transform.position - point).magnitude;
            float radius = ObjectCreationAreaController.Instance.GetAreaMaxRadius(creator, PlayObjectType.StarGiant) *
                (1 - _generatorRightPointOffset);
            if (distance < radius)
            {
                return false;
            }
        }
        return true;
    }

    public float GetAttackAccuracyOffset()
    {
        return Random.Range(-_attackAccuracyOffset, _attackAccuracyOffset);
    }

    /// <summary>
    /// Draws points on the creator's giant-star circle and keeps the first that passes
    /// IsRightGeneratorPoint. If every draw fails, or the try count is zero, IncorrectPoint comes
    /// back.
    /// </summary>
    public Vector2 GetGeneratorRandomRightPoint(ObjectCreator creator)
    {
        Vector2 position = ObjectCreationAreaController.IncorrectPoint;
        int tryCount = _checkGeneratorRigntPointTryCount;
        while (position == ObjectCreationAreaController.IncorrectPoint && tryCount > 0)
        {
            tryCount--;
            position = ObjectCreationAreaController.Instance.GetRandomPointOnMaxCircleInArea(creator, PlayObjectType.StarGiant, 10);
            if (!IsRightGeneratorPoint(position))
            {
                position = ObjectCreationAreaController.IncorrectPoint;
            }
        }
        return position;
    }

    /// <summary>
    /// StartUpdateAITimer does nothing if the timer already runs, so a repeated StartAI only
    /// re-applies the energy factor.
    /// </summary>
    public virtual void StartAI()
    {
        _isEnable = true;
        if (_aiSetEnergyProduction)
        {
            UpdateEnergyProduction();
        }
        StartUpdateAITimer();
    }

    /// <summary>
    /// The running timer stops at once, so a StartAI in the same frame leaves one timer running.
    /// </summary>
    public virtual void StopAI()
    {
        _isEnable = false;
        StopUpdateAITimer();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// The AI's actions run in the UpdateAITimer coroutine, not in this per-frame hook.
    /// </summary>
    public override void UpdateMe()
    {
        base.UpdateMe();

        if (!IsEnable)
        {
            return;
        }


    }

    /// <summary>
    /// Leaves out the AI's own player and every player whose team is friendly; returns null when
    /// none remain.
    /// </summary>
    public Player GetRandomEnemyPlayer()
    {
        List<Player> enemyPlayers = new List<Player>();
        foreach (Player player in PlayerController.Instance.GetPlayersList())
        {
            if (player != AiBase.GetPlayer() && !player.GetTeam().IsFriend(AiBase.GetPlayer().GetTeam()))
            {
                enemyPlayers.Add(player);
            }
        }
        if (enemyPlayers.Count == 0)
        {
            return null;
        }
        int enemyInd = Random.Range(0, enemyPlayers.Count);
        return enemyPlayers[enemyInd];
    }

    /// <summary>
    /// Same as GetRandomEnemyPlayer with the friend test inverted.
    /// </summary>
    public Player GetRandomFriendPlayer()
    {
        List<Player> friendPlayers = new List<Player>();
        foreach (Player player in PlayerController.Instance.GetPlayersList())
        {
            if (player != AiBase.GetPlayer() && player.GetTeam().IsFriend(AiBase.GetPlayer().GetTeam()))
            {
                friendPlayers.Add(player);
            }
        }
        if (friendPlayers.Count == 0)
        {
            return null;
        }
        int friendInd = Random.Range(0, friendPlayers.Count);
        return friendPlayers[friendInd];
    }

    /// <summary>
    /// Generators are the enemy's objects that carry an EnergyGenerator. Null means there is no
    /// enemy player, and an empty list means an enemy without generators.
    /// </summary>
    public virtual List<PhysicObject> GetRandomEnemyGenerators()
    {
        Player enemy = GetRandomEnemyPlayer();
        if (enemy == null)
        {
            return null;
        }
        List<PhysicObject> generators = new List<PhysicObject>();
        foreach(KeyValuePair<int,PhysicObject> pair in enemy.GetObjects())
        {
            PhysicObject obj = pair.Value;
            EnergyGenerator generator = obj.gameObject.GetComponent<EnergyGenerator>();
            if (generator != null)
            {
                generators.Add(obj);
            }
        }
        return generators;
    }

    /// <summary>
    /// Collects the generators of the player that PlayerController returns for team, whichever side
    /// it is on; IsRightGeneratorPoint uses it for friends. Returns null when no player is found.
    /// </summary>
    public virtual List<PhysicObject> GetEnemyGenerators(Team team)
    {
        List<PhysicObject> generators = new List<PhysicObject>();

        Player enemy = PlayerController.Instance.GetPlayer(team);
        if (enemy == null)
        {
            return null;
        }
        foreach (KeyValuePair<int, PhysicObject> pair in enemy.GetObjects())
        {
            PhysicObject obj = pair.Value;
            EnergyGenerator generator = obj.gameObject.GetComponent<EnergyGenerator>();
            if (generator != null)
            {
                generators.Add(obj);
            }
        }
        return generators;
    }

    public virtual PhysicObject GetRandomEnemyGenerator()
    {
        List<PhysicObject> enemyGens = GetRandomEnemyGenerators();
        if (enemyGens == null || enemyGens.Count == 0)
        {
            return null;
        }
        int enemyInd = Random.Range(0, enemyGens.Count);
        return enemyGens[enemyInd];
    }

    /// <summary>
    /// Scans every physic body, skipping layout objects and friendly teams, and returns the closest
    /// object whatever its kind; null when none qualify.
    /// </summary>
    public virtual PhysicObject GetNearestEnemyGenerator(Vector3 point)
    {
        PhysicObject result = null;

        PhysicBody[] bodies = PhysicsController.Instance.GetPhysicBodies();
        float minDistance = float.MaxValue;
        Team team = AiBase.GetPlayer().GetTeam();
        for (int i = 0; i < bodies.Length; i++)
        {
            PhysicBody body = bodies[i];
            float distance = (point - body.ThisTransform.position).magnitude;
            if (!body.Obj.IsLayout && !body.Obj.team.IsFriend(team) &&
                distance < minDistance)
            {
                minDistance = distance;
                result = body.Obj;
            }
        }
        return result;
    }

    /// <summary>
    /// Picks the heaviest object of a random enemy player by Body.Mass, across all its objects.
    /// Because topMass starts at 0, objects without positive mass are never chosen.
    /// </summary>
    public virtual PhysicObject GetRandomEnemyBiggestGenerator()
    {
        Player enemy = GetRandomEnemyPlayer();
        if (enemy == null)
        {
            return null;
        }
        PhysicObject result = null;

        float topMass = 0;

        foreach (KeyValuePair<int, PhysicObject> pair in enemy.GetObjects())
        {
            PhysicObject obj = pair.Value;

            if (obj.Body.Mass > topMass)
            {
                topMass = obj.Body.Mass;
                result = obj;
            }
        }
        return result;
    }

    /// <summary>
    /// Null when the AI owns no generators.
    /// </summary>
    public virtual PhysicObject GetNearestOwnGenerator(Vector3 point)
    {
        PhysicObject result = null;

        List<PhysicObject> gens = GetOwnGenerators();
        float minDistance = float.MaxValue;

        foreach (PhysicObject gen in gens)
        {
            float distance = (point - gen.transform.position).magnitude;
            if (distance < minDistance)
            {
                minDistance = distance;
                result = gen;
            }
        }
        return result;
    }

    /// <summary>
    /// Null when there are no own generators or none has positive mass.
    /// </summary>
    public virtual PhysicObject GetBiggestOwnGenerator()
    {
        List<PhysicObject> gens = GetOwnGenerators();
        PhysicObject result = null;
        float topMass = 0;

        foreach (PhysicObject gen in gens)
        {
            if (gen.Body.Mass > topMass)
            {
                topMass = gen.Body.Mass;
                result = gen;
            }
        }
        return result;
    }

    /// <summary>
    /// A generator is any owned object with an EnergyGenerator component; the list is rebuilt on
    /// every call.
    /// </summary>
    public virtual List<PhysicObject> GetOwnGenerators()
    {
        List<PhysicObject> result = new List<PhysicObject>();
        foreach (KeyValuePair<int,PhysicObject> obj in AiBase.GetObjects())
        {
            PhysicObject physObj = obj.Value;
            EnergyGenerator eGen = physObj.GetComponent<EnergyGenerator>();
            if (eGen != null)
            {
                result.Add(physObj);
            }
        }
        return result;
    }

    public virtual PhysicObject GetOwnRandomGenerator()
    {
        List<PhysicObject> gens = GetOwnGenerators();
        if (gens == null || gens.Count == 0)
        {
            return null;
        }
        int ownGenInd = Random.Range(0, gens.Count);
        return gens[ownGenInd];
    }

    public void SetEnergyProductionFactor(float factor)
    {
        _energyProductionFactor = factor;
    }

    /// <summary>
    /// Checks one random generator per call. Example: with a minimum of 4 and 3 orbits around it,
    /// one small star is launched into orbit. Generators without an ObjectCreator are skipped.
    /// </summary>
    protected virtual void CheckOrbits()
    {
        List<PhysicObject> ownGen = GetOwnGenerators();
        if (ownGen.Count == 0)
        {
            return;
        }
        int genInd = Random.Range(0, ownGen.Count);
        PhysicObject gen = ownGen[genInd];
        List<Orbit> orbits = OrbitController.Instance.GetOrbitsWithDominant(gen);
        if (orbits.Count < _minOrbitsByGenerator)
        {
            ObjectCreator creator = gen.gameObject.GetComponent<ObjectCreator>();
            if (creator != null)
            {
                CreateNewOrbitObject(creator);
            }
        }
    }

    /// <summary>
    /// Does nothing while AIBase has no player.
    /// </summary>
    protected virtual void UpdateEnergyProduction()
    {
        Player player = AiBase.GetPlayer();
        if (player == null)
        {
            return;
        }
        PlayerConfig config = player.GetConfig();
        config.SetEnergyProductionFactor(GetEnergyProductionFactor());
    }

    /// <summary>
    /// Example: a giant template mass of 200 with 25% gives a threshold of 150, so generators of
    /// mass 150 or less qualify. Only one of them, chosen at random, receives a small star per
    /// call.
    /// </summary>
    protected virtual void CheckGeneratorsToRecovery()
    {
        Player player = AiBase.GetPlayer();
        CreatableObjectData starGiantData = player.GetConfig().GetCreatableObjectsTemplate().GetObject(_starGiantName);
        List<PhysicObject> ownGen = GetOwnGenerators();
        List<PhysicObject> gensForLowRecovery = new List<PhysicObject>();
        foreach (PhysicObject gen in ownGen)
        {
            float minMassToRecovery = starGiantData.GetMass() / 100 * (100 - _damagePercentToRecoveryGenerator);
            if (gen.Body.Mass <= minMassToRecovery)
            {
                gensForLowRecovery.Add(gen);
            }
        }
        if (gensForLowRecovery.Count > 0)
        {
            int genInd = Random.Range(0, gensForLowRecovery.Count);
            PhysicObject genForRecovery = gensForLowRecovery[genInd];
            ObjectCreator creator = genForRecovery.gameObject.GetComponent<ObjectCreator>();
            RecoveryGeneratorLow(creator);
        }
    }

    protected virtual void TryAttackRandomEnemyGenerator()
    {
        Player player = AiBase.GetPlayer();
        int ownGensCount = GetOwnGenerators().Count;
        // Random.Range(0, 100) yields 0..99, so a chance of 50 picks the average star half the
        // time once there are enough generators.
        string objDataName = ownGensCount >= _minGensToAttackBigStar &&
                            Random.Range(0, 100) < _chanceToAttackBigStar ? _starAverageName : _starSmallName;
        CreatableObjectData planetData = player.GetConfig().GetCreatableObjectsTemplate().GetObject(objDataName);
        if (UseEnergy && !player.CanCreateObject(planetData))
        {
            return;
        }

        PhysicObject enemy = GetRandomEnemyGenerator();
        if (enemy == null)
        {
            return;
        }
        // With _attackNearest on, the launch starts from the own generator closest to the target;
        // otherwise it starts from a random own generator.
        PhysicObject gen = _attackNearest ? GetNearestOwnGenerator(enemy.transform.position) : GetOwnRandomGenerator();
        if (gen == null)
        {
            return;
        }
        ObjectCreator creator = gen.gameObject.GetComponent<ObjectCreator>();
        AttackObject(creator, planetData, enemy);
    }

    /// <summary>
    /// Launches a small star from a random point in the creator's area, sideways to the line from
    /// the generator. MovePrediction searches for the impulse. Null comes back when energy is short
    /// or no point or impulse is found.
    /// </summary>
    protected virtual PhysicObject CreateNewOrbitObject(ObjectCreator creator)
    {
        Player player = AiBase.GetPlayer();
        CreatableObjectData objData = player.GetConfig().GetCreatableObjectsTemplate().GetObject(_starSmallName);
        if (_useEnergy && !player.CanCreateObject(objData))
        {
            return null;
        }

        player.SelectedObjectToLaunch = objData;

        float startSpawnScale = PhysicBody.GetStandartScaleByMass(objData.GetMass());
        Vector2 objPoint = (Vector2)ObjectCreationAreaController.Instance.GetRandomLaunchPointInArea(creator, objData.GetObjectType(), startSpawnScale);

        if (objPoint == ObjectCreationAreaController.IncorrectPoint)// not found position to spawn
        {
            return null;
        }

        PhysicObject obj = objData.CreateLayout(objPoint);
        Vector2 dirToGen = (objPoint - (Vector2)creator.transform.position).normalized;
        // Rotating the outward direction by -90 gives a tangent, so the object moves around the
        // generator rather than away from it.
        Vector2 orbit = dirToGen.RotateVector2(-90);
        float objImpulse = MovePrediction.Instance.GetOptimalImpulseToLaunchOnOrbit(obj, 
            creator.transform.position, objData.minLaunchImpulse, objData.maxLaunchImpulse, orbit, 0.5f, 0.05f, 1.5f);
        if (objImpulse == MovePrediction.incorrectImpulse)
        {
            return null;
        }
        if (_useEnergy)
        {
            return EnergyController.Instance.CreateAndLaunchPhysicObject(player, objPoint, orbit, objImpulse);
        }
        else
        {
            return ObjectLauncher.Launch(player, objPoint, orbit, objImpulse);
        }
    }

    /// <summary>
    /// Feeds a generator by launching objData from the creator's own position with the template's
    /// minimum impulse.
    /// </summary>
    protected virtual void CreateObjectToRecoveryGenerator(ObjectCreator creator, CreatableObjectData objData)
    {
        if (objData == null)
        {
            return;
        }
        Player player = AiBase.GetPlayer();
        if (_useEnergy && !player.CanCreateObject(objData))
        {
            return;
        }

        player.SelectedObjectToLaunch = objData;

        Vector2 objPoint = creator.transform.position;

        objData.CreateLayout(objPoint);
        Vector2 dirToGen = (objPoint - (Vector2)creator.transform.position).normalized;
        Vector2 orbit = dirToGen.RotateVector2(-90);
        float objImpulse = objData.minLaunchImpulse;
        if (_useEnergy)
        {
            EnergyController.Instance.CreateAndLaunchPhysicObject(player, objPoint, orbit, objImpulse);
        }
        else
        {
            ObjectLauncher.Launch(player, objPoint, orbit, objImpulse);
        }
    }

    /// <summary>
    /// Aims at the heaviest object of a random enemy, launching from the own generator nearest to
    /// it.
    /// </summary>
    protected virtual PhysicObject TryLaunchBlackHoleToBiggestEnemyGenerator()
    {
        Player player = AiBase.GetPlayer();
        CreatableObjectData objData = player.GetConfig().GetCreatableObjectsTemplate().GetObject(_blackHole);
        if (_useEnergy && !player.CanCreateObject(objData))
        {
            return null;
        }
        PhysicObject enemy = GetRandomEnemyBiggestGenerator();
        if (enemy == null)
        {
            return null;
        }
        Debug.Log($"GetBiggestEnemyGenerator team: {enemy.team.TeamClass}");
        PhysicObject gen = GetNearestOwnGenerator(enemy.transform.position);
        if (gen == null)
        {
            return null;
        }

        ObjectCreator creator = gen.gameObject.GetComponent<ObjectCreator>();

        player.SelectedObjectToLaunch = objData; 

        float distance = (enemy.transform.position - gen.transform.position).magnitude;
        Vector2 dirToEnemy = (enemy.transform.position - gen.transform.position).normalized;
        float offset = 5;
        // The spawn distance is the creator's normal area radius, shortened to 5 less than the
        // target distance when the target is closer. Example: a target 12 away with radius 10
        // gives 7.
        float generatorRadius = creator.GetAreaNormalRadius() > distance - offset ? distance - offset : creator.GetAreaNormalRadius();
        float impulse = objData.GetRandomImpulse();

        Vector2 spawnPoint = (Vector2)creator.transform.position + dirToEnemy * generatorRadius;

        return LaunchSelectedObject(spawnPoint, dirToEnemy, impulse);
    }

    /// <summary>
    /// Callers set player.SelectedObjectToLaunch first, because its layout is created here at
    /// position before the launch.
    /// </summary>
    protected virtual PhysicObject LaunchSelectedObject(Vector2 position, Vector2 direction, float impulse)
    {
        Player player = AiBase.GetPlayer();

        if (_useEnergy && !player.CanCreateObject())
        {
            return null;
        }
        player.SelectedObjectToLaunch.CreateLayout(position);
        if (_useEnergy)
        {
            return EnergyController.Instance.CreateAndLaunchPhysicObject(player, position, 
                direction, impulse);
        }
        else
        {
            return ObjectLauncher.Launch(player, position, direction, impulse);
        }
    }

    /// <summary>
    /// Needs at least one own generator to place the new one near. The first random point is
    /// replaced when _checkGeneratorRigntPoint is on, and IncorrectPoint ends the attempt.
    /// </summary>
    protected virtual PhysicObject TryCreateNewRandomGenerator()
    {
        Player player = AiBase.GetPlayer();
        CreatableObjectData starGiantData = player.GetConfig().GetCreatableObjectsTemplate().GetObject(_starGiantName);
        if (_useEnergy && !player.CanCreateObject(starGiantData))
        {
            return null;
        }
        List<PhysicObject> ownGen = GetOwnGenerators();
        if (ownGen.Count == 0 || ownGen.Count > _maxGenerators)
        {
            return null;
        }

        int genInd = Random.Range(0, ownGen.Count);
        PhysicObject gen = ownGen[genInd];
        ObjectCreator creator = gen.gameObject.GetComponent<ObjectCreator>();
        if (creator == null)
        {
            return null;
        }

        Vector3 position = ObjectCreationAreaController.Instance.GetRandomPointOnMaxCircleInArea(creator, PlayObjectType.StarGiant, 10);
        if (_checkGeneratorRigntPoint)
        {
            position = GetGeneratorRandomRightPoint(creator);
            if (!IsRightGeneratorPoint(position))
            {
                return null;
            }
        }

        if ((Vector2)position == ObjectCreationAreaController.IncorrectPoint)
        {
            return null;
        }
        return CreateNewGenerator(creator, position);
    }

    /// <summary>
    /// Places a giant star at position with direction Vector2.one and the template's minimum
    /// impulse.
    /// </summary>
    protected virtual PhysicObject CreateNewGenerator(ObjectCreator creator, Vector2 position)
    {
        Player player = AiBase.GetPlayer();
        CreatableObjectData objData = player.GetConfig().GetCreatableObjectsTemplate().GetObject(_starGiantName);
        if (_useEnergy && !player.CanCreateObject(objData))
        {
            return null;
        }


        player.SelectedObjectToLaunch = objData;

        objData.CreateLayout(position);

        Vector2 force = Vector2.one;
        float impulse = objData.minLaunchImpulse;
        if (_useEnergy)
        {
            return EnergyController.Instance.CreateAndLaunchPhysicObject(player, position, force, impulse);
        }
        else
        {
            return ObjectLauncher.Launch(player, position, force, impulse);
        }
    }

    /// <summary>
    /// The spawn distance is the creator's normal area radius, capped at half the distance to the
    /// target. Example: a target 30 away with radius 20 spawns the object 15 out. The direction
    /// gets a random rotation, and the template's maximum impulse is used.
    /// </summary>
    protected virtual PhysicObject AttackObject(ObjectCreator creator, CreatableObjectData objData, PhysicObject target)
    {
        if (objData == null)
        {
            return null;
        }
        Player player = AiBase.GetPlayer();
        if (_useEnergy && !player.CanCreateObject(objData))
        {
            return null;
        }

        player.SelectedObjectToLaunch = objData;

        float distance = (target.transform.position - creator.transform.position).magnitude;
        Vector2 dirToEnemy = (target.transform.position - creator.transform.position).normalized;

        dirToEnemy = dirToEnemy.RotateVector2(GetAttackAccuracyOffset());


        float generatorRadius = creator.GetAreaNormalRadius() > distance / 2 ? distance / 2 : creator.GetAreaNormalRadius();

        float impulse = objData.maxLaunchImpulse;

        Vector2 spawnPoint = (Vector2)creator.transform.position + dirToEnemy * generatorRadius;

        return LaunchSelectedObject(spawnPoint, dirToEnemy, impulse);
    }

    /// <summary>
    /// Low, high and full recovery differ only in the template they use: the small, average or
    /// giant star.
    /// </summary>
    protected virtual void RecoveryGeneratorLow(ObjectCreator creator)
    {
        Player player = AiBase.GetPlayer();
        CreatableObjectData objData = player.GetConfig().GetCreatableObjectsTemplate().GetObject(_starSmallName);
        if (objData == null)
        {
            return;
        }
        CreateObjectToRecoveryGenerator(creator, objData);
    }

    protected virtual void RecoveryGeneratorHigh(ObjectCreator creator)
    {
        Player player = AiBase.GetPlayer();
        CreatableObjectData objData = player.GetConfig().GetCreatableObjectsTemplate().GetObject(_starAverageName);
        if (objData == null)
        {
            return;
        }
        CreateObjectToRecoveryGenerator(creator, objData);
    }

    protected virtual void RecoveryGeneratorFull(ObjectCreator creator)
    {
        Player player = AiBase.GetPlayer();
        CreatableObjectData objData = player.GetConfig().GetCreatableObjectsTemplate().GetObject(_starGiantName);
        if (objData == null)
        {
            return;
        }
        CreateObjectToRecoveryGenerator(creator, objData);
    }

    /// <summary>
    /// The flag keeps a second coroutine from starting while one runs.
    /// </summary>
    protected virtual void StartUpdateAITimer()
    {
        if (_timerIsStarted)
        {
            return;
        }
        _timerIsStarted = true;
        _updateAITimer = StartCoroutine(UpdateAITimer());
    }

    /// <summary>
    /// StopCoroutine ends the stored coroutine at once; clearing the flag also ends its loop.
    /// </summary>
    protected virtual void StopUpdateAITimer()
    {
        if (!_timerIsStarted)
        {
            return;
        }
        _timerIsStarted = false;
        StopCoroutine(_updateAITimer);
    }

    /// <summary>
    /// Each countdown is checked before it is decremented, so every action first fires after its
    /// initial random delay. On expiry the countdown is re-rolled before the action, so a disabled
    /// action keeps its schedule.
    /// </summary>
    protected virtual IEnumerator UpdateAITimer()
    {
        float checkOrbitsTime = GetCheckOrbitsTime();
        float createGensTime = GetTryCreateGeneratorTime();
        float launchHoleToEnemyBiggestGenTime = GetTryLaunchBlackHoleToBiggestEnemyGenTime();
        // The attack delay depends on the generator count at the moment it is drawn.
        float attackEnemyTime = GetTryAttackEnemyTime();
        float recoveryGeneratorsTime = GetRecoveryGeneratorsTime();
        while (_timerIsStarted)
        {
            if (checkOrbitsTime <= 0)
            {
                checkOrbitsTime = GetCheckOrbitsTime();

                if (_createOrbitObjects)
                {
                    CheckOrbits();
                }
            }
            if (createGensTime <= 0)
            {
                createGensTime = GetTryCreateGeneratorTime();
                if (_createGenerators)
                {
                    TryCreateNewRandomGenerator();
                }
            }
            if (launchHoleToEnemyBiggestGenTime <= 0)
            {
                launchHoleToEnemyBiggestGenTime = GetTryLaunchBlackHoleToBiggestEnemyGenTime();
                if (_createBlackHoles)
                {
                    TryLaunchBlackHoleToBiggestEnemyGenerator();
                }
            }
            if (attackEnemyTime <= 0)
            {
                attackEnemyTime = GetTryAttackEnemyTime();
                if (_createAttackObjects)
                {
                    TryAttackRandomEnemyGenerator();
                }
            }
            if (recoveryGeneratorsTime <= 0)
            {
                recoveryGeneratorsTime = GetRecoveryGeneratorsTime();
                if (_recoveryGenerators)
                {
                    CheckGeneratorsToRecovery();
                }
            }

            // Scaling by TimeFactor makes the schedule follow the simulation speed; at a factor of
            // 0 the countdowns stop and nothing more fires.
            checkOrbitsTime -= Time.deltaTime * PhysicsController.TimeFactor;
            createGensTime -= Time.deltaTime * PhysicsController.TimeFactor;
            launchHoleToEnemyBiggestGenTime -= Time.deltaTime * PhysicsController.TimeFactor;
            attackEnemyTime -= Time.deltaTime * PhysicsController.TimeFactor;
            recoveryGeneratorsTime -= Time.deltaTime * PhysicsController.TimeFactor;
            // Waits one frame per iteration.
            yield return null;
        }
        yield return null;
    }
}
