/*
 * Drives spawned guns and tanks through cannon orders, then checks where the barrel ends up, how a
 * shot leaves, and what stops turning or firing. Each test builds a fresh world through Gun, which
 * spawns one red unit at the origin with its AI components switched off, so only the test's own
 * orders move the turret. ShotProbe is added to a gun as a cannon listener. It counts loads and
 * shots and samples the cannon body's velocity at the moment of firing. Timings are checked as
 * windows through RunFor and RunUntil, so the asserts hold over a span of frames rather than one
 * exact tick.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J8: cannon orders, aiming, firing and the turn controllers.</summary>
public class CannonTests
{
    /// <summary>
    /// Listener attached by hand to a gun. Its counters start at zero and only grow, so tests
    /// compare them with values read earlier in the same test.
    /// </summary>
    public class ShotProbe : MonoBehaviour, ICannonListener
    {
        public int Loaded;
        public int Shots;
        public Vector3 Recoil;

        void ICannonListener.OnCannonLoaded() { Loaded++; }

        void ICannonListener.OnCannonShoot()
        {
            Shots++;
            // The velocity is read inside the shoot callback, so Recoil holds the cannon body's
            // motion at firing time. The probe must share an object with CannonFireController, or
            // GetComponent yields null and the Cannon access throws.
            Recoil = GetComponent<CannonFireController>().Cannon.GetComponent<Rigidbody>().velocity;
        }
    }

    private static GameObject Gun(UnitType type)
    {
        World.Setup();
        Scenes.Field();
        Scenes.Activate();
        GameObject gun = EngineTests.Spawn(GameTeam.TeamRed, type, Vector3.zero);
        // Any of these three AI components may be absent on a given unit type. Absent ones come
        // back null and are skipped.
        foreach (MonoBehaviour ai in new MonoBehaviour[] { gun.GetComponent<ArtilleryIntelligence>(), gun.GetComponent<AntiTankIntelligence>(), gun.GetComponent<TankIntelligence>() })
        {
            if (ai != null)
            {
                ai.enabled = false;
            }
        }
        Host.Frame();
        return gun;
    }

    private static GameObject[] Shells()
    {
        // Every live object carrying a BulletCollisionController counts as a shell, so the result
        // is empty until a shot has actually left the barrel.
        return GameObject.FindObjectsOfType<BulletCollisionController>().Select(b => b.gameObject).ToArray();
    }

    [Fact]
    public void ArtilleryAimsAtAPositionElevatesForItsRangeAndHitsWithASingleShot()
    {
        GameObject gun = Gun(UnitType.Artillery);
        GameObject target = EngineTests.Spawn(GameTeam.TeamBlue, UnitType.HeavyTank, new Vector3(40, 0, 40));
        CannonSteeringController cannon = gun.GetComponent<CannonSteeringController>();
        CannonArtilleryAimController aim = gun.GetComponent<CannonArtilleryAimController>();
        CannonFireController fire = gun.GetComponent<CannonFireController>();
        cannon.SetTargetPosition(target.transform.position);
        // Elevation is only compared once the aim controller reports the blue tank visible, so the
        // turret has finished swinging toward it.
        Assert.True(Host.RunUntil(() => aim.IsTargetVisible(target), 6));
        Assert.Equal(0.665f, fire.MuzzleSlowDown, 3);
        float range = Vector3.Distance(fire.BarrelPosition, target.transform.position);
        float speed = fire.MuzzleSpeed * fire.MuzzleSlowDown;
        // This is the flat-ground ballistic angle, from sin(2θ) = range·g / v². For example, a
        // range of 56.6 with an effective speed of 30 gives 555.2 / 900 = 0.617, asin ≈ 38.1°, so
        // θ ≈ 19°. The speed is scaled by MuzzleSlowDown first, so that factor changes the
        // expected angle.
        float elevation = Mathf.Asin(range * 9.81f / (speed * speed)) / 2 * Mathf.Rad2Deg;
        Assert.Equal(elevation, gun.GetComponent<HingeJointCannonVerticalTurnController>().CannonVerticalAngle, 0);

        Assert.True(Host.RunUntil(() => fire.CannonReady, 6));
        cannon.SetFireMode(FireMode.SingleFire);
        Host.Frame();
        // A single-fire order falls back to HoldFire after one frame, so at most one shell is
        // expected from it.
        Assert.Equal(FireMode.HoldFire, cannon.FireMode);
        Assert.True(Host.RunUntil(() => target.GetComponent<UnitDamageController>().Damage > 0, 3));
        Host.RunFor(5);
        // After five more seconds the damage is still exactly 100, which shows the one shell
        // brings the heavy tank to full damage and nothing fires again.
        Assert.Equal(100, target.GetComponent<UnitDamageController>().Damage);
    }

    [Fact]
    public void AShotLeavesAfterItsDelayWithTheMuzzleSpeedSpinAndRecoilAndNotWhileDead()
    {
        GameObject gun = Gun(UnitType.AntiTank);
        ShotProbe probe = gun.AddComponent<ShotProbe>();
        CannonFireController fire = gun.GetComponent<CannonFireController>();
        Assert.True(Host.RunUntil(() => fire.CannonReady, 3));
        Host.Frame();
        // The load count is captured after the extra frame. That way, the reload later in the test
        // accounts for exactly one more notification.
        int loaded = probe.Loaded;
        fire.CannonFire();
        Assert.False(fire.CannonReady);
        // No shell exists at 0.7 s but one does at 0.8 s, which pins the firing delay between
        // those two times.
        Host.RunFor(0.7f);
        Assert.Empty(Shells());
        Host.RunFor(0.1f);
        GameObject shell = Shells().Single();
        Assert.Equal(1, probe.Shots);
        Rigidbody body = shell.GetComponent<Rigidbody>();
        // The shell must leave at 800 along the barrel's unrotated forward, within 2 degrees, and
        // with spin above 7 rad/s.
        Assert.Equal(800, body.velocity.magnitude, 0);
        Assert.True(Vector3.Angle(body.velocity, Vector3.forward) < 2);
        Assert.True(body.angularVelocity.magnitude > 7);
        // A negative dot product with forward means the probe saw the cannon body pushed backwards
        // at the shot.
        Assert.True(Vector3.Dot(probe.Recoil, Vector3.forward) < 0);
        Assert.Single(Host.OneShots(gun.GetComponent<AudioSource>()));

        Host.RunFor(2.5f);
        // 0.8 + 2.5 s after firing, the gun must be loaded again, with one new load notification.
        Assert.True(fire.CannonReady);
        Assert.Equal(loaded + 1, probe.Loaded);
        gun.GetComponent<IDeathController>().Die();
        // Once the unit is dead, a fire order produces no shell, so the shot count stays at 1.
        fire.CannonFire();
        Host.RunFor(1);
        Assert.Equal(1, probe.Shots);
    }

    [Fact]
    public void CannonOrdersTurnTheTurretByConstantRateDirectionOrLocalDirection()
    {
        GameObject gun = Gun(UnitType.AntiTank);
        // With a 90° yaw, the gun's local forward points along world +X, which is what the
        // local-direction order relies on.
        gun.transform.rotation = Quaternion.Euler(0, 90, 0);
        CannonSteeringController cannon = gun.GetComponent<CannonSteeringController>();
        HingeJointCannonTurnController turn = gun.GetComponent<HingeJointCannonTurnController>();
        cannon.SetConstantTurn(-0.5f);
        Host.RunFor(1);
        // A constant turn of -0.5 held for one second lands the hinge at -15°, which implies a
        // full-rate turn of 30° per second.
        Assert.Equal(-15, turn.Cannon.GetComponent<HingeJoint>().angle, 0);

        cannon.SetTargetDirection(Vector3.back);
        Host.RunFor(5);
        Assert.True(Vector3.Angle(turn.CannonDirection, Vector3.back) < 1);
        // SetTargetDirection takes a world direction, while this one is local. So local forward on
        // the yawed gun must end up facing world right.
        cannon.SetLocalTargetDirection(Vector3.forward);
        cannon.SetConstantVerticalTurn(0);
        Host.RunFor(5);
        Assert.True(Vector3.Angle(turn.CannonDirection, Vector3.right) < 1);
        Assert.True(cannon.IsTargetVisible(new Vector3(30, 0, 0)));
        Assert.False(cannon.IsTargetVisible(new Vector3(0, 0, 30)));
        // (30,0,0) lies along the barrel and counts as visible. (0,0,30) is off to the side, and
        // (100,0,0) is on the same line but farther. So visibility depends on both direction and
        // distance.
        Assert.False(cannon.IsTargetVisible(new Vector3(100, 0, 0)));
    }

    [Fact]
    public void VerticalOrdersHoldTheBarrelWithinItsLimits()
    {
        GameObject gun = Gun(UnitType.Artillery);
        CannonSteeringController cannon = gun.GetComponent<CannonSteeringController>();
        HingeJointCannonVerticalTurnController vertical = gun.GetComponent<HingeJointCannonVerticalTurnController>();
        cannon.SetTargetVerticalAngle(20);
        Host.RunFor(4);
        Assert.Equal(20, vertical.CannonVerticalAngle, 0);
        cannon.SetConstantVerticalTurn(1);
        Host.RunFor(5);
        // A full-rate constant climb held for five seconds stops at 45°, the barrel's upper limit.
        Assert.Equal(45, vertical.CannonVerticalAngle, 0);
        cannon.SetTargetDistance(60);
        Host.Frame();
        // Setting a target distance must leave MuzzleSlowDown at the same 0.665 seen when aiming
        // at a position.
        Assert.Equal(0.665f, gun.GetComponent<CannonFireController>().MuzzleSlowDown, 3);
    }

    [Fact]
    public void AnImmobilizedTurretOnlySwingsWithinItsLockAndADeadOneStops()
    {
        GameObject tank = Gun(UnitType.MediumTank);
        // Hull steering is disabled so only the turret order acts on the tank.
        tank.GetComponent<UnitSteeringController>().enabled = false;
        HingeJointCannonTurnController turn = tank.GetComponent<HingeJointCannonTurnController>();
        HingeJoint hinge = turn.Cannon.GetComponent<HingeJoint>();
        // 100 damage immobilizes the medium tank without killing it, and that switches the turret
        // hinge to limited travel.
        tank.GetComponent<UnitDamageController>().AddDamage(100);
        Assert.True(hinge.useLimits);
        tank.GetComponent<CannonSteeringController>().SetConstantTurn(1);
        Host.RunFor(2);
        // Turning at full rate for two seconds would go well past 15°, so stopping at 15 shows the
        // lock limit holds.
        Assert.Equal(15, hinge.angle, 1);

        tank.GetComponent<UnitDamageController>().AddDamage(100);
        // The second 100 damage kills the tank. Death zeroes the motor, and later turn orders are
        // ignored, so CannonTurn stays 0.
        Assert.Equal(0, hinge.motor.targetVelocity);
        turn.SetCannonTurn(1);
        Assert.Equal(0, turn.CannonTurn);
    }

    [Fact]
    public void AWheelTurnedGunSpinsItsWheelsOppositeWaysAndBrakesAtRest()
    {
        World.Setup();
        // A bare kinematic gun with one wheel per side isolates WheelCannonTurnController from the
        // spawned unit set-up.
        GameObject gun = new GameObject("Gun");
        gun.AddComponent<Rigidbody>().isKinematic = true;
        WheelCannonTurnController turn = gun.AddComponent<WheelCannonTurnController>();
        turn.LeftWheels = new[] { new GameObject("L").AddComponent<WheelCollider>() };
        turn.RightWheels = new[] { new GameObject("R").AddComponent<WheelCollider>() };
        Host.Frame();
        // With no turn order, each wheel is held by a 500 brake torque.
        Assert.Equal(500, turn.LeftWheels[0].brakeTorque);
        turn.SetCannonTurn(2);
        Host.Frame();
        Assert.Equal(500, turn.LeftWheels[0].motorTorque);
        // A turn of 2 gives +500 on the left wheel and -500 on the right, spinning the sides
        // opposite ways with the brake released.
        Assert.Equal(-500, turn.RightWheels[0].motorTorque);
        Assert.Equal(0, turn.LeftWheels[0].brakeTorque);
        // 11 deg/s of yaw is set directly in radians per second. At that rate, motor torque is
        // expected to drop to 0 while the brake comes back at half strength, 250.
        gun.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 11 * Mathf.Deg2Rad, 0);
        Host.Frame();
        Assert.Equal(0, turn.LeftWheels[0].motorTorque, 3);
        Assert.Equal(250, turn.LeftWheels[0].brakeTorque, 0);
        // The direction is read from the unrotated object, so it stays world forward regardless of
        // the angular velocity set above.
        Assert.Equal(Vector3.forward, turn.CannonDirection);
    }
}
