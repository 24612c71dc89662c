/*
 * Spawns bodies through Spawner and runs the game loop with Commands waits, asserting on gravity,
 * absorption, strikes, black-hole blasts and orbits. Tests observe the world through static events
 * on PhysicObject, AbsorbtionController and BlackHoleCollisionController. They detach the counting
 * handlers after the phase they count. Some tests also check PlayerLoop.Exceptions to confirm that
 * no update threw.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The world's rules, on objects spawned by the game's Spawner in the start's scene, away from the
/// menu's background objects.
/// </summary>
public class WorldTests
{
    static readonly Vector3 Far = new Vector3(300f, 300f, 0f);

    static PhysicObject Spawn(PlayObjectType type, TeamClass team, Vector3 offset, float mass)
    {
        // Positions are Far plus the offset, so a body spawned at offset (40, 0) sits at x 340.
        return Spawner.SpawnPhysicObject(type, new Team(team), Far + offset, mass, false);
    }

    [Fact]
    public void GravityPullsABodyTowardAHeavierOne()
    {
        Commands game = Play.Start();
        PhysicObject giant = Spawn(PlayObjectType.StarGiant, TeamClass.Red, Vector3.zero, 200f);
        PhysicObject star = Spawn(PlayObjectType.Star, TeamClass.Blue, new Vector3(40f, 0f, 0f), 10f);

        game.Run("wait 2");

        // The star began at x 340. Ending below 339.9 means it moved at least 0.1 toward the
        // giant, and its acting force must point in negative x.
        Assert.True(star.transform.position.x < Far.x + 39.9f);
        Assert.True(star.Body.ActingForce.x < 0f);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void HeavierBodyAbsorbsALighterOneUntilItIsKilled()
    {
        Commands game = Play.Start();
        List<ObjectKillType> kills = new List<ObjectKillType>();
        // The test bodies lie at x 300 and beyond, so the x > 100 filter keeps kills of other
        // scene objects out of the list.
        System.Action<PhysicObject, PhysicObject, ObjectKillType> onKilled = (killer, victim, type) => { if (victim.transform.position.x > 100f) kills.Add(type); };
        PhysicObject.OnKilled += onKilled;
        PhysicObject giant = Spawn(PlayObjectType.StarGiant, TeamClass.Red, Vector3.zero, 200f);
        PhysicObject star = Spawn(PlayObjectType.Star, TeamClass.Blue, new Vector3(8f, 0f, 0f), 10f);

        game.Run("wait 1");
        // After one second the transfer is under way: the star has lost mass and the giant has
        // gained it. The longer wait then lets the absorption finish.
        Assert.True(star.Body.Mass < 10f);
        Assert.True(giant.Body.Mass > 200f);
        game.Run("wait 10");
        PhysicObject.OnKilled -= onKilled;

        Assert.True(star == null);
        Assert.Equal(new[] { ObjectKillType.Absorb }, kills);
    }

    [Fact]
    public void ALighterBodyAbsorbsAHeavierOneOnlyWhileItMayAbsorbAndEachDirectionEndsAlone()
    {
        Commands game = Play.Start();
        List<PhysicObject> absorbers = new List<PhysicObject>();
        System.Action<AbsorbtionData> onStarted = data => absorbers.Add(data.absorber);
        AbsorbtionController.OnNewAbsorbtionStarted += onStarted;
        PhysicObject giant = Spawn(PlayObjectType.StarGiant, TeamClass.Red, Vector3.zero, 200f);
        PhysicObject hole = Spawn(PlayObjectType.BlackHole, TeamClass.Blue, new Vector3(8f, 0f, 0f), 50f);
        // With CanAbsorb false, the lighter hole must not start absorbing, while the giant still
        // absorbs the hole.
        hole.CanAbsorb = false;
        game.Run("wait 0.3");
        Assert.Contains(giant, absorbers);
        Assert.DoesNotContain(hole, absorbers);

        // The second pair sits 60 units further right, away from the first pair, and this time the
        // hole is free to absorb the giant.
        PhysicObject other = Spawn(PlayObjectType.StarGiant, TeamClass.Red, new Vector3(60f, 0f, 0f), 200f);
        PhysicObject otherHole = Spawn(PlayObjectType.BlackHole, TeamClass.Blue, new Vector3(68f, 0f, 0f), 50f);
        game.Run("wait 0.3");
        Assert.Contains(otherHole, absorbers);
        // The hole's side ends; the giant's goes on alone and is not started again beside itself.
        other.CanBeAbsorbed = false;
        game.Run("wait 0.3");
        AbsorbtionController.OnNewAbsorbtionStarted -= onStarted;
        Assert.True(AbsorbtionController.Instance.IsActingAbsorbtion(other, otherHole));
        Assert.Single(absorbers, absorber => absorber == other);
    }

    [Fact]
    public void StrikeDamagesAndSplitsTheStruckBody()
    {
        Commands game = Play.Start();
        List<DamageData> damages = new List<DamageData>();
        System.Action<DamageData> onDamage = damages.Add;
        PhysicObject.OnGetDamage += onDamage;
        PhysicObject left = Spawn(PlayObjectType.Star, TeamClass.Red, Vector3.zero, 100f);
        PhysicObject right = Spawn(PlayObjectType.Star, TeamClass.Blue, new Vector3(12f, 0f, 0f), 100f);
        // Equal and opposite forces of 3 drive the two stars, which start 12 apart, into each
        // other.
        left.Body.SetForce(new Vector2(3f, 0f));
        right.Body.SetForce(new Vector2(-3f, 0f));
        List<SplitData> splits = new List<SplitData>();
        DamageController.Instance.OnCreateNewSplit += splits.Add;

        game.Run("wait 2");
        PhysicObject.OnGetDamage -= onDamage;

        Assert.NotEmpty(damages);
        Assert.True(left.Body.Mass < 100f && right.Body.Mass < 100f);
        Assert.NotEmpty(splits);
        Assert.All(splits, split => Assert.NotEmpty(split.pieces));
    }

    [Fact]
    public void TwoBlackHolesMakeABigBlast()
    {
        Commands game = Play.Start();
        int blasts = 0;
        System.Action onBlast = () => blasts++;
        BlackHoleCollisionController.OnCreateNewBigBlast += onBlast;
        PhysicObject first = Spawn(PlayObjectType.BlackHole, TeamClass.Red, Vector3.zero, 300f);
        PhysicObject second = Spawn(PlayObjectType.BlackHole, TeamClass.Blue, new Vector3(15f, 0f, 0f), 300f);

        game.Run("wait 4");
        BlackHoleCollisionController.OnCreateNewBigBlast -= onBlast;

        // There must be exactly one blast with both holes gone, so a pair blasts once and not once
        // per hole.
        Assert.Equal(1, blasts);
        Assert.True(first == null && second == null);

        // A hole touching two others at once takes part in one blast; the third stays.
        PhysicObject middle = Spawn(PlayObjectType.BlackHole, TeamClass.Red, new Vector3(0f, 60f, 0f), 300f);
        PhysicObject right = Spawn(PlayObjectType.BlackHole, TeamClass.Blue, new Vector3(15f, 60f, 0f), 300f);
        PhysicObject left = Spawn(PlayObjectType.BlackHole, TeamClass.White, new Vector3(-15f, 60f, 0f), 300f);
        // The handler was detached above, so it is attached again for the second phase, and the
        // count goes on from 1.
        BlackHoleCollisionController.OnCreateNewBigBlast += onBlast;
        game.Run("wait 5");
        BlackHoleCollisionController.OnCreateNewBigBlast -= onBlast;

        Assert.Equal(2, blasts);
        // The middle hole, 15 units from each neighbour, must be gone. The != between the two null
        // checks means exactly one of left and right survives.
        Assert.True(middle == null && (right == null) != (left == null));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void BodyInADominantFieldGetsAnOrbit()
    {
        Commands game = Play.Start();
        OrbitController.Instance.EnableController();
        PhysicObject giant = Spawn(PlayObjectType.StarGiant, TeamClass.Red, Vector3.zero, 200f);
        PhysicObject star = Spawn(PlayObjectType.Star, TeamClass.Red, new Vector3(30f, 0f, 0f), 10f);
        // The star starts 30 units right of the giant and is pushed up by 2.5, across the line to
        // the giant. The orbit found must have a radius within 5 of that starting 30.
        star.Body.SetForce(new Vector2(0f, 2.5f));

        game.Run("wait 1");

        Orbit orbit = OrbitController.Instance.GetOrbitWithObject(star);
        Assert.NotNull(orbit);
        Assert.True(orbit.GetDominant() == giant);
        Assert.InRange(orbit.GetRadius(), 25f, 35f);
        game.Run("wait 2");
        Assert.NotNull(OrbitDrawer.Instance.GetRenderer(orbit));
    }
}
