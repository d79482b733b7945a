/*
 * Places red and blue units on the field scene, advances the host's clock and checks what each
 * intelligence chose: targets, near and far enemy lists, behaviour mode, strategy and fire mode.
 * Each test calls Field before it spawns anything. Most units go through Unit, which registers
 * them with TargetManager so that other intelligences can find them. Timed waits such as
 * RunFor(1.1f) or RunUntil with a limit give the intelligences time to re-evaluate before the
 * asserts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J6: the units' intelligences choosing targets, strategies and fire.</summary>
public class AITests
{
    /// <summary>
    /// Spawns a unit and registers it as a target; a unit made with EngineTests.Spawn alone, as in
    /// the stupid-unit test, is never registered.
    /// </summary>
    private static GameObject Unit(GameTeam team, UnitType type, Vector3 position)
    {
        GameObject unit = EngineTests.Spawn(team, type, position);
        TargetManager.Instance.RegisterTarget(unit);
        return unit;
    }

    /// <summary>
    /// Builds the world, then loads the field scene and activates it, in that order, so that
    /// spawned units land in an active scene.
    /// </summary>
    private static void Field()
    {
        World.Setup();
        Scenes.Field();
        Scenes.Activate();
    }

    [Fact]
    public void ATankEngagesTheNearestValidEnemyAndFiresOnlyOnceItIsInView()
    {
        // The red tank at the origin sees a blue light tank about 42.4 units away (the square root
        // of 30² + 30²) and a heavy tank 150 away. It also sees a mine about 7 away, a blue light
        // tank that dies, and a red ally. Only the light tank may count as near and only the heavy
        // as far.
        Field();
        GameObject tank = Unit(GameTeam.TeamRed, UnitType.MediumTank, Vector3.zero);
        GameObject light = Unit(GameTeam.TeamBlue, UnitType.LightTank, new Vector3(30, 0, 30));
        GameObject far = Unit(GameTeam.TeamBlue, UnitType.HeavyTank, new Vector3(0, 0, -150));
        Unit(GameTeam.TeamBlue, UnitType.LandMine, new Vector3(5, 0, 5));
        GameObject dead = Unit(GameTeam.TeamBlue, UnitType.LightTank, new Vector3(-10, 0, 0));
        Unit(GameTeam.TeamRed, UnitType.LightTank, new Vector3(-20, 0, 0));
        TankIntelligence ai = tank.GetComponent<TankIntelligence>();
        CannonSteeringController cannon = tank.GetComponent<CannonSteeringController>();
        // One frame runs before the kill, so the dead tank is already spawned and registered when
        // it dies, and it must still drop out of both lists.
        Host.Frame();
        dead.GetComponent<IDeathController>().Die();
        Host.RunFor(1.1f);

        Assert.Equal(new[] { light }, ai.NearEnemies);
        Assert.Equal(new[] { far }, ai.FarEnemies);
        Assert.Equal(BehaviourMode.Engaged, ai.BehaviourMode);
        Assert.Same(light, ai.Target);
        Assert.Equal(TankStrategy.FarFollow, ai.CurrentStrategy);
        // The cannon still holds fire when the strategy is already set, then has up to 3 more
        // seconds to open continuous fire and 5 to damage the light tank.
        Assert.Equal(FireMode.HoldFire, cannon.FireMode);
        Assert.True(Host.RunUntil(() => cannon.FireMode == FireMode.ContinuoutFire, 3));
        Assert.True(Host.RunUntil(() => light.GetComponent<UnitDamageController>().Damage > 0, 5));
    }

    [Fact]
    public void ATankAtEaseDrivesAheadWithItsTurretForward()
    {
        Field();
        GameObject tank = Unit(GameTeam.TeamRed, UnitType.LightTank, Vector3.zero);
        Host.RunFor(0.6f);
        TankIntelligence ai = tank.GetComponent<TankIntelligence>();
        Assert.Equal(BehaviourMode.AtEase, ai.BehaviourMode);
        UnitSteeringController steering = tank.GetComponent<UnitSteeringController>();
        // With no enemy, the tank heads for a point 500 units straight ahead of the origin and
        // keeps its turret pointing forward in local space.
        Assert.Equal(new Vector3(0, 0, 500), steering.TargetPosition);
        CannonSteeringController cannon = tank.GetComponent<CannonSteeringController>();
        Assert.True(cannon.IsLocalTargetDirection);
        Assert.Equal(Vector3.forward, cannon.TargetDirection);
    }

    [Theory]
    [InlineData(UnitType.MediumTank, UnitType.HeavyTank, TankStrategy.RandomWander)]
    [InlineData(UnitType.MediumTank, UnitType.MediumTank, TankStrategy.Follow)]
    [InlineData(UnitType.LightTank, UnitType.LightTank, TankStrategy.Follow)]
    [InlineData(UnitType.LightTank, UnitType.MediumTank, TankStrategy.RandomWander)]
    [InlineData(UnitType.HeavyTank, UnitType.LightTank, TankStrategy.FarFollow)]
    [InlineData(UnitType.HeavyTank, UnitType.HeavyTank, TankStrategy.Follow)]
    [InlineData(UnitType.LightTank, UnitType.Artillery, TankStrategy.Charge)]
    [InlineData(UnitType.MediumTank, UnitType.AntiTank, TankStrategy.Charge)]
    public void ATankChoosesItsStrategyFromTheTypesItFaces(UnitType own, UnitType enemy, TankStrategy strategy)
    {
        Field();
        GameObject tank = Unit(GameTeam.TeamRed, own, Vector3.zero);
        Unit(GameTeam.TeamBlue, enemy, new Vector3(0, 0, 20));
        Host.RunFor(1.1f);
        Assert.Equal(strategy, tank.GetComponent<TankIntelligence>().CurrentStrategy);
    }

    [Fact]
    public void AChargeAtAHeavierTankIsAFollowAndAChargeUpCloseDropsAvoidance()
    {
        Field();
        GameObject tank = Unit(GameTeam.TeamRed, UnitType.LightTank, Vector3.zero);
        GameObject heavy = Unit(GameTeam.TeamBlue, UnitType.HeavyTank, new Vector3(0, 0, 20));
        // The enemies' intelligences are turned off so they neither move nor shoot and the scene
        // stays fixed while the red tank decides.
        heavy.GetComponent<TankIntelligence>().enabled = false;
        Unit(GameTeam.TeamBlue, UnitType.AntiTank, new Vector3(30, 0, 30)).GetComponent<AntiTankIntelligence>().enabled = false;
        Unit(GameTeam.TeamBlue, UnitType.AntiTank, new Vector3(-30, 0, 30)).GetComponent<AntiTankIntelligence>().enabled = false;
        TankIntelligence ai = tank.GetComponent<TankIntelligence>();
        // Capping near enemies at one keeps only the heavy tank at 20; the guns are about 42.4
        // away, so the charge rule for guns cannot apply, and the heavier target gives Follow.
        ai.NearEnemyCount = 1;
        Host.RunFor(1.1f);
        Assert.Same(heavy, ai.Target);
        Assert.Equal(TankStrategy.Follow, ai.CurrentStrategy);

        GameObject gun = Unit(GameTeam.TeamBlue, UnitType.AntiTank, new Vector3(0, 0, 10));
        gun.GetComponent<AntiTankIntelligence>().enabled = false;
        // The huge armour keeps the gun alive through the charge, so the target does not change
        // while the strategy is checked.
        gun.GetComponent<UnitDamageController>().Armour = 10000;
        heavy.GetComponent<IDeathController>().Die();
        Assert.True(Host.RunUntil(() => ai.Target == gun, 1));
        Host.RunFor(2.1f);
        Assert.Equal(TankStrategy.Charge, ai.CurrentStrategy);
        Assert.False(tank.GetComponent<CollisionAvoidanceEnhancement>().enabled);
        Assert.True(tank.GetComponent<UnitSteeringController>().UseTargetDirection);
        // Up close, a charge turns off collision avoidance and drives along the target direction
        // at speed 40.
        Assert.Equal(40, tank.GetComponent<UnitSteeringController>().TargetSpeed);
    }

    [Fact]
    public void ArtilleryLeavesOutItsBlindSpotAndPrefersOtherTypesOverArtillery()
    {
        Field();
        GameObject gun = Unit(GameTeam.TeamRed, UnitType.Artillery, Vector3.zero);
        // The light tank at 5 units is inside the blind spot, so it is left out. The artillery at
        // 40 is then the only near enemy.
        Unit(GameTeam.TeamBlue, UnitType.LightTank, new Vector3(0, 0, 5));
        GameObject enemyArtillery = Unit(GameTeam.TeamBlue, UnitType.Artillery, new Vector3(0, 0, 40));
        ArtilleryIntelligence ai = gun.GetComponent<ArtilleryIntelligence>();
        Host.RunFor(0.6f);
        Assert.Equal(new[] { enemyArtillery }, ai.NearEnemies);

        GameObject tank = Unit(GameTeam.TeamBlue, UnitType.MediumTank, new Vector3(0, 0, 80));
        GameObject farTank = Unit(GameTeam.TeamBlue, UnitType.MediumTank, new Vector3(0, 0, 150));
        // Once other types are in view, the medium tank at 80 replaces the artillery at 40 as the
        // only near enemy. The medium tank at 150 is the closest far enemy, even though the
        // artillery at 120 stands nearer.
        Unit(GameTeam.TeamBlue, UnitType.Artillery, new Vector3(0, 0, 120));
        Host.RunFor(0.6f);
        Assert.Equal(new[] { tank }, ai.NearEnemies);
        Assert.Same(farTank, ai.ClosestFarEnemy);
        Assert.Equal(BehaviourMode.Engaged, ai.BehaviourMode);
    }

    [Fact]
    public void AnAntiTankGunFiresAtEnemiesInRangeAndIdlesWithout()
    {
        Field();
        GameObject gun = Unit(GameTeam.TeamBlue, UnitType.AntiTank, Vector3.zero);
        AntiTankIntelligence ai = gun.GetComponent<AntiTankIntelligence>();
        CannonSteeringController cannon = gun.GetComponent<CannonSteeringController>();
        Host.RunFor(0.6f);
        Assert.Equal(BehaviourMode.AtEase, ai.BehaviourMode);
        Assert.Equal(FireMode.HoldFire, cannon.FireMode);

        GameObject tank = Unit(GameTeam.TeamRed, UnitType.MediumTank, new Vector3(0, 0, 40));
        // A tank at 40 units becomes the target and draws continuous fire within 2 seconds.
        Assert.True(Host.RunUntil(() => ai.Target == tank && cannon.FireMode == FireMode.ContinuoutFire, 2));
        // At 110 units the tank is no longer a target but is still kept as the soft target, and
        // the gun stops firing.
        tank.transform.position = new Vector3(0, 0, 110);
        Host.RunFor(0.6f);
        Assert.Null(ai.Target);
        Assert.Same(tank, ai.SoftTarget);
        Assert.Equal(FireMode.HoldFire, cannon.FireMode);
    }

    [Fact]
    public void AStupidUnitDrivesAheadWithItsCannonSpinningAndFiring()
    {
        Field();
        GameObject tank = EngineTests.Spawn(GameTeam.TeamRed, UnitType.LightTank, Vector3.zero);
        // The stupid intelligence replaces the disabled tank intelligence. The unit is never
        // registered, so it has no targets to pick.
        tank.GetComponent<TankIntelligence>().enabled = false;
        tank.AddComponent<StupidUnitIntelligence>();
        Host.RunFor(1);
        UnitSteeringController steering = tank.GetComponent<UnitSteeringController>();
        CannonSteeringController cannon = tank.GetComponent<CannonSteeringController>();
        Assert.Equal(float.PositiveInfinity, steering.TargetSpeed);
        Assert.Equal(1, cannon.ConstantTurn);
        Assert.Equal(1, tank.GetComponent<UnitEngineController>().Throttle);
        // The turret hinge has turned past 20 degrees after one second, and a fired shell must
        // appear within 5 seconds.
        Assert.True(tank.transform.Find("Turret").GetComponent<HingeJoint>().angle > 20);
        Assert.True(Host.RunUntil(() => GameObject.Find("Shell(Clone)") != null, 5));
    }
}
