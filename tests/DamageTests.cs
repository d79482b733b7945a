/*
 * Checks how damage flows into units and what follows from it: immobilizing, death, explosions,
 * layer and physics changes, timed events and collision triggers. Most tests build a field through
 * Unit, which spawns one blue unit with its TankIntelligence disabled. Other tests assemble bare
 * objects from individual components, so a single listener can be observed on its own. Spawned
 * effects are found by their "(Clone)" names through Count. Destroyed objects are detected with
 * Unity's overloaded equality against null.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J9: hits, damage, immobilizing, death, explosions and their listeners.</summary>
public class DamageTests
{
    /// <summary>
    /// GetComponents returns an empty array for unit types without TankIntelligence, so the loop
    /// also works for units that have no such AI.
    /// </summary>
    private static GameObject Unit(UnitType type, Vector3 position)
    {
        World.Setup();
        Scenes.Field();
        Scenes.Activate();
        GameObject unit = EngineTests.Spawn(GameTeam.TeamBlue, type, position);
        foreach (MonoBehaviour ai in unit.GetComponents<TankIntelligence>())
        {
            ai.enabled = false;
        }
        Host.Frame();
        return unit;
    }

    private static int Count(string name)
    {
        // Instantiate names copies "<prefab>(Clone)", so this counts live spawned effects of one
        // prefab across the scene.
        return Object.FindObjectsOfType<Transform>().Count(t => t.name == name);
    }

    [Fact]
    public void AUnitIsImmobilizedThenKilledOnceAndItsListenersFollow()
    {
        GameObject tank = Unit(UnitType.LightTank, Vector3.zero);
        UnitDamageController damage = tank.GetComponent<UnitDamageController>();
        UnitDeathController death = tank.GetComponent<UnitDeathController>();
        AudioSource source = tank.GetComponent<EngineAudioController>().AudioSource;
        Assert.Equal("Engine", source.clip.name);

        // 49.995 damage is enough to immobilize a light tank but not to kill it. That places the
        // immobilize threshold at or below this value.
        damage.AddDamage(49.995f);
        Assert.True(death.IsImmobilized);
        Assert.False(death.IsDead);
        Assert.Equal(1, Count("Smoke(Clone)"));
        // Immobilizing swaps the engine source's clip to the wreck sound and keeps it playing. It
        // also spawns exactly one smoke effect and applies full brake.
        Assert.Equal("Wreck", source.clip.name);
        Assert.True(source.isPlaying);
        Assert.Equal(1, tank.GetComponent<UnitBrakeController>().Brake);

        damage.AddDamage(500);
        // Adding 500 on top of 49.995 leaves Damage at 100, so damage is capped rather than
        // accumulated past full.
        Assert.Equal(100, damage.Damage);
        Assert.True(death.IsDead);
        Assert.True(tank.GetComponent<UnitExplosiveController>().IsExploded);
        Assert.Equal(1, Count("Explosion(Clone)"));
        Assert.Same(Prefabs.WreckMaterial, tank.GetComponent<Renderer>().material);
        Assert.Same(Prefabs.WreckMaterial, tank.transform.Find("Turret").GetComponent<Renderer>().material);
        // The unit's first audio source must have played exactly two one-shots in this order: the
        // immobilize sound, then the death sound.
        Assert.Equal(new[] { "Immobilized", "Blank" }, Host.OneShots(tank.GetComponents<AudioSource>()[0]).Select(s => s.Key.name));

        death.Die();
        tank.GetComponent<UnitExplosiveController>().Explode();
        // Calling Die and Explode a second time must not create another explosion, so both act
        // only once per unit.
        Assert.Equal(1, Count("Explosion(Clone)"));
        Host.RunFor(0.6f);
        Assert.Same(Prefabs.WreckMaterial, tank.transform.Find("Turret").GetComponent<Renderer>().material);
        // The wreck material stays on the turret after 0.6 s, while the smoke effect is gone by
        // then. The explosion itself lasts longer and disappears within a further 2 s.
        Assert.Equal(0, Count("Smoke(Clone)"));
        Host.RunFor(2);
        Assert.Equal(0, Count("Explosion(Clone)"));
    }

    [Fact]
    public void AShellHitsEachObjectOnceDamagesItAndIsDestroyed()
    {
        GameObject tank = Unit(UnitType.HeavyTank, new Vector3(0, 0, 20));
        // The shell starts 1 unit up at the origin and flies along +Z toward the heavy tank at z =
        // 20.
        GameObject shell = Object.Instantiate(Prefabs.Shell, new Vector3(0, 1, 0), Quaternion.identity);
        // MultiHit lets the shell register more than one object, and DestroyDelay keeps it alive
        // for a second after the hit. The last two rely on the explosion components added next.
        shell.GetComponent<BulletCollisionController>().MultiHit = true;
        shell.GetComponent<DestroyOnBulletCollision>().DestroyDelay = 1;
        shell.AddComponent<UnitExplosiveController>();
        shell.AddComponent<ExplodeOnBulletCollision>();
        AddDamageOnExplosion blast = shell.AddComponent<AddDamageOnExplosion>();
        blast.Radius = 3;
        blast.DamageAmount = 7;
        shell.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 300);
        Host.RunFor(0.2f);

        // 107 is the shell's own hit plus 7 from its blast, so the direct hit accounts for 100.
        Assert.Equal(107, tank.GetComponent<UnitDamageController>().Damage);
        Assert.Equal(16.8f, shell.transform.position.z, 3);
        // The shell stops at z = 16.8, short of the tank's centre, and turns kinematic at the
        // moment of impact.
        Assert.True(shell.GetComponent<Rigidbody>().isKinematic);
        shell.transform.position = new Vector3(0, 1, 15);
        shell.GetComponent<Rigidbody>().isKinematic = false;
        shell.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 300);
        Host.Frames(2);
        // The shell is re-launched into the same tank, and the damage stays at 107. So the same
        // object is not damaged twice by one shell.
        Assert.Equal(107, tank.GetComponent<UnitDamageController>().Damage);
        Host.RunFor(1);
        // One second after the first hit, DestroyDelay has removed the shell.
        Assert.True(shell == null);
    }

    [Fact]
    public void ExplosionsDamageEachTopDamageableOnceAndPushBodiesAway()
    {
        World.Setup();
        GameObject tank = EngineTests.Spawn(GameTeam.TeamBlue, UnitType.LightTank, new Vector3(3, 0, 0));
        GameObject skipped = EngineTests.Spawn(GameTeam.TeamBlue, UnitType.Artillery, new Vector3(-3, 0, 0));
        GameObject part = new GameObject("Part");
        // The part is parented to the tank and given the tank's layer and a collider. That puts it
        // inside the blast alongside the tank body.
        part.transform.SetParent(tank.transform, false);
        part.layer = tank.layer;
        part.AddComponent<BoxCollider>();
        part.AddComponent<UnitPartDamageController>().Parent = tank;
        GameObject bomb = new GameObject("Bomb");
        bomb.AddComponent<UnitExplosiveController>();
        AddDamageOnExplosion damage = bomb.AddComponent<AddDamageOnExplosion>();
        damage.Radius = 6;
        damage.DamageAmount = 20;
        damage.SkipUnitTypes = new[] { UnitType.Artillery };
        ExplosionForceOnExplosion force = bomb.AddComponent<ExplosionForceOnExplosion>();
        force.Force = 20000;
        force.Radius = 6;
        bomb.AddComponent<Animator>();
        bomb.AddComponent<AnimationOnExplosion>();

        part.GetComponent<UnitPartDamageController>().AddDamage(5);
        // Damage added to the part is forwarded to its Parent unit, giving the tank 5.
        Assert.Equal(5, tank.GetComponent<UnitDamageController>().Damage);
        bomb.GetComponent<UnitExplosiveController>().Explode(new Vector3(0, 1, 0));
        // Both the tank body and its part are within 6 of the blast at (0,1,0), yet the tank gains
        // only 20 once (5 + 20 = 25). The artillery at x = -3 is in range but is excluded through
        // SkipUnitTypes.
        Assert.Equal(25, tank.GetComponent<UnitDamageController>().Damage);
        Assert.Equal(0, skipped.GetComponent<UnitDamageController>().Damage);
        // The bomb sits at x = 0 and the tank at x = 3, so a positive x velocity means the force
        // pushed the tank away.
        Assert.True(tank.GetComponent<Rigidbody>().velocity.x > 0);
        Assert.True(bomb.GetComponent<Animator>().GetBool("Explosion"));
    }

    [Fact]
    public void DeathChangesLayersWithDragAndRestoresTheDepenetrationLimitLater()
    {
        GameObject tank = Unit(UnitType.MediumTank, Vector3.zero);
        ChangeLayerOnDeath layer = tank.AddComponent<ChangeLayerOnDeath>();
        layer.LayerName = "Environment";
        // The turret is listed in SkipLayerChange, so it must keep the Unit layer while the hull
        // and wheel move to Environment.
        layer.SkipLayerChange = new[] { tank.transform.Find("Turret").gameObject };
        layer.UseDrag = true;
        layer.Drag = 2;
        layer.DepenetrationDelay = 1;
        tank.AddComponent<Animator>();
        tank.AddComponent<AnimationOnDeath>();
        tank.AddComponent<CrashOnBulletCollision>();
        tank.AddComponent<UnitDestroyOnDeath>().Delay = 3;
        Rigidbody body = tank.GetComponent<Rigidbody>();
        float limit = body.maxDepenetrationVelocity;

        tank.GetComponent<IDeathController>().Die();
        int environment = LayerMask.NameToLayer("Environment");
        Assert.Equal(environment, tank.layer);
        Assert.Equal(environment, tank.transform.Find("Wheel").gameObject.layer);
        Assert.Equal(LayerMask.NameToLayer("Unit"), tank.transform.Find("Turret").gameObject.layer);
        Assert.Equal(2, body.drag);
        // On death, maxDepenetrationVelocity is expected to equal the drag value of 2. After
        // DepenetrationDelay it returns to the value it had before death.
        Assert.Equal(2, body.maxDepenetrationVelocity);
        Assert.True(tank.GetComponent<Animator>().GetBool("Death"));
        Host.RunFor(1.1f);
        Assert.Equal(limit, body.maxDepenetrationVelocity);
        Host.RunFor(2);
        // 1.1 + 2 s exceeds the 3 s UnitDestroyOnDeath delay, so the tank object is gone by now.
        Assert.True(tank == null);
    }

    [Fact]
    public void TiltingChangesTheLayerOnceAndTumblingKills()
    {
        GameObject tank = Unit(UnitType.LightTank, Vector3.zero);
        ChangeLayerOnTilt tilt = tank.AddComponent<ChangeLayerOnTilt>();
        tilt.LayerName = "Environment";
        tilt.SkipLayerChange = new GameObject[0];
        tilt.Delay = 0.5f;
        tank.AddComponent<DieOnTumble>();
        PlayOnTilt sound = tank.AddComponent<PlayOnTilt>();
        sound.AudioSource = tank.GetComponent<AudioSource>();
        sound.AudioClip = Prefabs.Clip("Tilt", 1);
        Host.Frame();
        // The body is made kinematic so that physics cannot right the tank between the manual
        // rotations.
        tank.GetComponent<Rigidbody>().isKinematic = true;
        tank.transform.rotation = Quaternion.Euler(0, 0, 30);
        Host.Frame();
        Assert.True(sound.AlreadyPlayed);
        // A 30° roll is enough to play the tilt sound but not enough to kill.
        Assert.False(tank.GetComponent<IDeathController>().IsDead);
        tank.transform.rotation = Quaternion.Euler(0, 0, 80);
        Host.Frame();
        Assert.True(tilt.AlreadyChanged);
        Assert.True(tank.GetComponent<IDeathController>().IsDead);
        // At 80° the tank dies and the layer change is marked as done. The layer itself only
        // switches once the 0.5 s Delay has passed.
        Assert.Equal(LayerMask.NameToLayer("Unit"), tank.layer);
        Host.RunFor(0.6f);
        Assert.Equal(LayerMask.NameToLayer("Environment"), tank.layer);
    }

    [Fact]
    public void UnitCollisionsReachTheirListenersFromWheelsBodiesAndSubcolliders()
    {
        World.Setup();
        Scenes.Field();
        Scenes.Activate();
        GameObject mine = Object.Instantiate(Prefabs.Units[Prefabs.ResourcePath(GameTeam.TeamRed, UnitType.LandMine)], new Vector3(0, 0, 0), Quaternion.identity);
        // The tank spawns 1.4 from the mine, close enough to touch it within two frames. The mine
        // must explode and deal at least full damage.
        GameObject tank = EngineTests.Spawn(GameTeam.TeamBlue, UnitType.LightTank, new Vector3(1.4f, 0, 0));
        tank.GetComponent<TankIntelligence>().enabled = false;
        tank.AddComponent<DieOnUnitCollision>();
        Host.Frames(2);
        Assert.True(mine.GetComponent<UnitExplosiveController>().IsExploded);
        Assert.True(tank.GetComponent<UnitDamageController>().Damage >= 100);

        GameObject red = EngineTests.Spawn(GameTeam.TeamRed, UnitType.LightTank, new Vector3(20, 5, 0));
        red.GetComponent<TankIntelligence>().enabled = false;
        red.AddComponent<DieOnUnitCollision>();
        GameObject friend = EngineTests.Spawn(GameTeam.TeamRed, UnitType.LightTank, new Vector3(20, 0, 0));
        friend.GetComponent<TankIntelligence>().enabled = false;
        friend.AddComponent<DieOnUnitCollision>();
        // The red tank drops from y = 5 onto a same-team tank. Neither is expected to die from
        // that collision.
        Host.RunFor(1.5f);
        Assert.False(red.GetComponent<IDeathController>().IsDead);
        Assert.False(friend.GetComponent<IDeathController>().IsDead);

        GameObject sub = new GameObject("Sub");
        sub.AddComponent<SphereCollider>().isTrigger = true;
        sub.GetComponent<SphereCollider>().radius = 5;
        // The sub object is a trigger sphere of radius 5 that blue's collision controller uses as
        // SubcolliderPrefab.
        Host.MarkPrefab(sub);
        GameObject blue = EngineTests.Spawn(GameTeam.TeamBlue, UnitType.LightTank, new Vector3(40, 0, 0));
        blue.GetComponent<TankIntelligence>().enabled = false;
        blue.AddComponent<DieOnUnitCollision>();
        UnitCollisionController collisions = blue.GetComponent<UnitCollisionController>();
        collisions.UseSubcollider = true;
        collisions.SubcolliderPrefab = sub;
        Host.Frames(2);
        // After two frames, blue must carry a subcollider child created from that prefab.
        Assert.NotNull(blue.GetComponentInChildren<UnitCollisionSubcolliderController>());
        red.transform.position = new Vector3(44, 0, 0);
        // Red is moved to x = 44, inside blue's 5-unit trigger at x = 40. The contact comes
        // through the subcollider and kills blue.
        Host.Frames(3);
        Assert.True(blue.GetComponent<IDeathController>().IsDead);
    }

    [Fact]
    public void TimedAndStartExplosionsDeathsAndDestroysHappenOnTime()
    {
        World.Setup();
        GameObject a = new GameObject("A");
        a.AddComponent<UnitExplosiveController>();
        a.AddComponent<ExplodeAfterDelay>().Delay = 1;
        a.AddComponent<DestroyOnExplosion>().Delay = 0.5f;
        GameObject b = new GameObject("B");
        b.AddComponent<UnitExplosiveController>();
        b.AddComponent<ExplodeOnStart>();
        GameObject c = new GameObject("C");
        c.AddComponent<UnitDeathController>();
        c.AddComponent<DieAfterDelay>().Delay = 0.5f;
        GameObject d = new GameObject("D");
        d.AddComponent<DestroyAfterDelay>().DestroyDelay = 0.7f;
        Host.Frame();
        Assert.True(b.GetComponent<UnitExplosiveController>().IsExploded);
        Assert.False(a.GetComponent<UnitExplosiveController>().IsExploded);
        // Elapsed time is about one frame plus 0.55 s. C, with its 0.5 s delay, is dead, while D,
        // at 0.7 s, still exists.
        Host.RunFor(0.55f);
        Assert.True(c.GetComponent<UnitDeathController>().IsDead);
        Assert.True(d != null);
        Host.RunFor(0.5f);
        Assert.True(d == null);
        // At about 1.05 s, D has passed its 0.7 s destroy and A has passed its 1 s explosion.
        Assert.True(a.GetComponent<UnitExplosiveController>().IsExploded);
        Host.RunFor(0.55f);
        // At about 1.6 s, A has also passed the 0.5 s DestroyOnExplosion delay that followed its
        // explosion at 1 s.
        Assert.True(a == null);
    }

    [Fact]
    public void LandMinesExplodeOnDamageAndParticlesFollowTriggeringBodies()
    {
        World.Setup();
        GameObject mine = Object.Instantiate(Prefabs.Units[Prefabs.ResourcePath(GameTeam.TeamRed, UnitType.LandMine)], new Vector3(50, 0, 50), Quaternion.identity);
        // A single point of damage sets off the land mine.
        mine.GetComponent<IDamageable>().AddDamage(1);
        Assert.True(mine.GetComponent<IExplosive>().IsExploded);

        GameObject water = new GameObject("Water");
        // The trigger box is centred at the origin and spans z from -5 to 5. The tank moved to z =
        // -6 reaches into it.
        water.AddComponent<BoxCollider>().size = new Vector3(10, 2, 10);
        water.GetComponent<BoxCollider>().isTrigger = true;
        ParticleOnCollision particles = water.AddComponent<ParticleOnCollision>();
        particles.Layers = LayerMask.GetMask("Unit");
        particles.ParticlePrefab = Prefabs.Smoke;
        GameObject tank = EngineTests.Spawn(GameTeam.TeamBlue, UnitType.LightTank, new Vector3(0, 0, -20));
        tank.GetComponent<TankIntelligence>().enabled = false;
        tank.GetComponent<Rigidbody>().isKinematic = true;
        Host.Frame();
        tank.transform.position = new Vector3(0, 0, -6);
        Host.Frames(2);
        Transform smoke = Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name == "Smoke(Clone)").transform;
        // The smoke is expected at (0,0,-3) while the tank stays at z = -6.
        Assert.Equal(new Vector3(0, 0, -3), smoke.position);
        tank.transform.position = new Vector3(0, 0, -20);
        Host.Frames(2);
        // Once the tank moves back out, the particles stop. Three seconds later the smoke object
        // has been removed.
        Assert.False(smoke.GetComponent<ParticleSystem>().isPlaying);
        Host.RunFor(3);
        Assert.True(smoke == null);

        tank.transform.position = new Vector3(0, 0, -6);
        Host.Frames(2);
        smoke = Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name == "Smoke(Clone)").transform;
        Object.Destroy(tank);
        Host.Frames(2);
        // Destroying the body while it is still inside the trigger must also stop its particles.
        Assert.False(smoke.GetComponent<ParticleSystem>().isPlaying);
    }
}
