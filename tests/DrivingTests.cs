/*
 * Sends steering, throttle and brake orders to a spawned medium tank. It then checks what reaches
 * the gearbox, engine, brakes and wheel colliders, and how pathfinding reacts. Tank builds a fresh
 * field with one red tank whose AI is disabled; Left and Right read its two wheel sets from the
 * engine controller. Several tests turn off UnitSteeringController or UnitGearSwitchController, so
 * that orders given directly to the gearbox, engine or brake are not overwritten. Pathfinding
 * tests lay their own grid through World.Grid and query a Seeker, stepping a frame after each
 * StartPath so the result is in before it is read.
 */
using System.Linq;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>J7: steering orders through the gearbox, engine, brakes and wheels, paths in legs, avoidance and graph marks.</summary>
public class DrivingTests
{
    private static GameObject Tank(Vector3 position)
    {
        World.Setup();
        Scenes.Field();
        Scenes.Activate();
        GameObject tank = EngineTests.Spawn(GameTeam.TeamRed, UnitType.MediumTank, position);
        tank.GetComponent<TankIntelligence>().enabled = false;
        Host.Frame();
        return tank;
    }

    private static WheelCollider[] Left(GameObject tank) { return tank.GetComponent<UnitEngineController>().LeftWheels; }
    private static WheelCollider[] Right(GameObject tank) { return tank.GetComponent<UnitEngineController>().RightWheels; }

    [Fact]
    public void ASteeringOrderEngagesAGearTurnsTheTracksAndSteersTheWheels()
    {
        GameObject tank = Tank(Vector3.zero);
        UnitSteeringController steering = tank.GetComponent<UnitSteeringController>();
        UnitGearboxController gearbox = tank.GetComponent<UnitGearboxController>();
        UnitEngineController engine = tank.GetComponent<UnitEngineController>();
        steering.SetTargetDirection(Vector3.right);
        steering.SetTargetSpeed(30);
        // A right-hand target at speed 30 must engage first gear, with the clutch more than half
        // engaged, within the limit.
        Assert.True(Host.RunUntil(() => gearbox.CurrentGearIndex == 1 && gearbox.Clutch > 0.5f, 3));

        Assert.Equal(1, engine.Throttle);
        Assert.True(engine.EngineTorque > 0);
        // A turn index of 2 marks a turn to the right. It puts more torque on the left wheels
        // while the right wheels still drive forward.
        Assert.Equal(2, gearbox.CurrentTurnIndex);
        Assert.True(Left(tank).All(w => w.isGrounded));
        Assert.True(Left(tank)[0].motorTorque > Right(tank)[0].motorTorque);
        Assert.True(Right(tank)[0].motorTorque > 0);
        // Wheels 0 and 2 steer in opposite directions and the middle wheel stays straight. The
        // wheel with the largest local z must steer positive.
        Assert.True(Left(tank)[0].steerAngle * Left(tank)[2].steerAngle < 0);
        Assert.True(Left(tank).OrderBy(w => w.transform.localPosition.z).Last().steerAngle > 0);
        Assert.Equal(0, Left(tank)[1].steerAngle, 3);
        Assert.Equal(0, tank.GetComponent<UnitBrakeController>().Brake);

        steering.SetTargetDirection(Vector3.left);
        Host.Frames(2);
        // Reversing the target direction flips the turn index to -2, so the right side now carries
        // more torque.
        Assert.Equal(-2, gearbox.CurrentTurnIndex);
        Assert.True(Right(tank)[0].motorTorque > Left(tank)[0].motorTorque);
        steering.SetTargetDirection(Vector3.forward);
        Host.Frames(2);
        Assert.Equal(0, gearbox.CurrentTurnIndex);
        Assert.Equal(Left(tank)[0].motorTorque, Right(tank)[0].motorTorque);
        // Straight ahead, the turn index is 0, both sides get equal torque, and the wheels stop
        // steering.
        Assert.Equal(0, Left(tank)[0].steerAngle);
    }

    [Fact]
    public void TheGearSwitchShiftsUpAndDownWithTheSpeedAndDropsToNeutralWhenStalled()
    {
        GameObject tank = Tank(Vector3.zero);
        UnitGearboxController gearbox = tank.GetComponent<UnitGearboxController>();
        Rigidbody body = tank.GetComponent<Rigidbody>();
        // The body is made kinematic, so the speed set on it holds regardless of the engine.
        body.isKinematic = true;
        tank.GetComponent<UnitSteeringController>().enabled = false;
        tank.GetComponent<UnitEngineController>().SetThrottle(1);
        Assert.True(Host.RunUntil(() => gearbox.CurrentGearIndex == 1, 3));

        // 20 / 3.6 converts 20 km/h to metres per second. Speed is then expected to read 20, so it
        // reports km/h.
        body.velocity = Vector3.forward * 20 / 3.6f;
        Host.RunFor(10);
        Assert.Equal(20, tank.GetComponent<UnitVehicleController>().Speed, 0);
        Assert.Equal(7, gearbox.CurrentGearIndex);
        body.velocity = Vector3.forward * 5 / 3.6f;
        Host.RunFor(10);
        // At 20 km/h the switch climbs to gear 7. Dropping to 5 km/h brings it down to gear 4.
        Assert.Equal(4, gearbox.CurrentGearIndex);

        tank.GetComponent<UnitEngineController>().SetThrottle(0);
        body.velocity = Vector3.zero;
        tank.GetComponent<UnitEngineController>().EngineRPM = 0;
        Host.RunFor(10);
        // With no throttle, no speed and the RPM zeroed, the gearbox falls back to neutral, index
        // 0.
        Assert.Equal(0, gearbox.CurrentGearIndex);
    }

    [Fact]
    public void TheGearboxKeepsTurnsInItsRowsAndRefillsTheClutchAfterAShift()
    {
        GameObject tank = Tank(Vector3.zero);
        UnitGearboxController gearbox = tank.GetComponent<UnitGearboxController>();
        tank.GetComponent<UnitSteeringController>().enabled = false;
        tank.GetComponent<UnitGearSwitchController>().enabled = false;
        // With the gear switch disabled, the gearbox is still in neutral, and it rejects a turn
        // change with ArgumentException.
        Assert.Throws<System.ArgumentException>(() => gearbox.SwitchTurn(2));
        gearbox.SwitchGear(3);
        // A gear change empties the clutch and raises it. It then refills over time: 0.5 after 0.5
        // s, and fully engaged again before 1.1 s.
        Assert.Equal(0, gearbox.Clutch);
        Assert.True(gearbox.IsClutchUp);
        gearbox.SwitchTurn(-2);
        // Between the two sides, turn -2 in gear 4 differs by -0.3 · 12 · 4.86 = -17.496.
        Assert.Equal(-0.3f * 12 * 4.86f, gearbox.GetLeftTransmissionForIndex(4, -2) - gearbox.GetRightTransmissionForIndex(4, -2), 3);
        gearbox.SwitchGear(0);
        // Going back to gear 0 keeps the turn within that gear's row, so -2 becomes -1.
        Assert.Equal(-1, gearbox.CurrentTurnIndex);
        Host.RunFor(0.5f);
        Assert.Equal(0.5f, gearbox.Clutch, 1);
        Host.RunFor(0.6f);
        Assert.False(gearbox.IsClutchUp);

        tank.GetComponent<UnitDamageController>().AddDamage(1000);
        Assert.Equal(0, gearbox.CurrentTurnIndex);
        gearbox.SwitchGear(2);
        // After a kill, the turn is cleared to 0 and further gear changes are refused.
        Assert.Equal(0, gearbox.CurrentGearIndex);
    }

    [Fact]
    public void BrakesSpreadOverAllWheelsAndLockWhenTheUnitIsImmobilized()
    {
        GameObject tank = Tank(Vector3.zero);
        tank.GetComponent<UnitSteeringController>().enabled = false;
        UnitBrakeController brake = tank.GetComponent<UnitBrakeController>();
        brake.SetBrake(0.6f);
        Host.Frame();
        // A brake order of 0.6 gives every wheel on both sides the same 1000 torque.
        Assert.All(Left(tank).Concat(Right(tank)), w => Assert.Equal(1000, w.brakeTorque, 3));
        tank.GetComponent<UnitDamageController>().AddDamage(100);
        brake.SetBrake(0);
        Host.Frame();
        Assert.Equal(1, brake.Brake);
        // Immobilizing forces the brake to 1 despite the order of 0. Each left wheel then carries
        // 10000/6 ≈ 1666.67, and the throttle is cut.
        Assert.All(Left(tank), w => Assert.Equal(10000 / 6f, w.brakeTorque, 3));
        Assert.Equal(0, tank.GetComponent<UnitEngineController>().Throttle);
    }

    [Fact]
    public void AFarTargetIsReachedInLegsAndABrokenPathIsAskedForAgain()
    {
        GameObject tank = Tank(Vector3.zero);
        World.Grid(Vector3.zero, 100, 200, 2, "Environment");
        UnitSteeringController steering = tank.GetComponent<UnitSteeringController>();
        steering.SetTargetPosition(new Vector3(0, 0, 150));
        Assert.True(Host.RunUntil(() => steering.Path != null, 1));
        // A target 150 ahead is not approached in one go. The first leg ends at z = 70, and the
        // path for it is longer than 60.
        Assert.Equal(new Vector3(0, 0, 70), steering.IntermediateTargetPosition);
        Path first = steering.Path;
        Assert.True(steering.PathDistance > 60);

        GraphNode ahead = first.path[steering.PathIndex + 1];
        // Blocking the next node of the current path must trigger a new path, different from the
        // first, that avoids the blocked node.
        ahead.Walkable = false;
        Assert.True(Host.RunUntil(() => steering.Path != null && steering.Path != first, 1));
        Assert.DoesNotContain(ahead, steering.Path.path);
    }

    [Fact]
    public void AvoidanceSteersAwayFromUnitsAheadAndReportsTreesToTheTerrain()
    {
        GameObject tank = Tank(Vector3.zero);
        // Raising the anchor to 1 lets the forward probe meet the other units' hulls.
        tank.GetComponent<CollisionAvoidanceEnhancement>().CollisionAnchor = new Vector3(0, 1, 0);
        EngineTests.Spawn(GameTeam.TeamBlue, UnitType.HeavyTank, new Vector3(-3, 0, 9));
        CollisionAvoidanceEnhancement avoid = tank.GetComponent<CollisionAvoidanceEnhancement>();
        Host.RunFor(0.5f);
        Assert.True(avoid.LastHitResult);
        // The heavy tank at (-3,0,9) is ahead and to the left. The correction is 1 with a weight
        // above 0.5, steering away from it.
        Assert.Equal(1, avoid.GetTurnCorrection());
        Assert.True(avoid.GetTurnCorrectionWeight() > 0.5f);

        GameObject other = EngineTests.Spawn(GameTeam.TeamRed, UnitType.LightTank, new Vector3(-20, 0, 30));
        other.GetComponent<TankIntelligence>().enabled = false;
        other.GetComponent<CollisionAvoidanceEnhancement>().CollisionAnchor = new Vector3(0, 1, 0);
        Assert.Empty(Object.FindObjectsOfType<TreeFallController>());
        Host.RunFor(0.5f);
        GameObject tree = Object.FindObjectsOfType<TreeFallController>().Single().gameObject;
        // A tree controller appears at (-20,0,40), 10 ahead of the second tank, while that tank
        // itself reports no hit.
        Assert.Equal(new Vector3(-20, 0, 40), tree.transform.position);
        Assert.False(other.GetComponent<CollisionAvoidanceEnhancement>().LastHitResult);
    }

    [Fact]
    public void SlowUnitsMarkTheirGroundUnwalkableAndFreeItWhenTheyMoveOn()
    {
        GameObject tank = Tank(Vector3.zero);
        World.Grid(Vector3.zero, 20, 20, 1, "Unit");
        tank.GetComponent<Rigidbody>().isKinematic = true;
        UnitPathfinderUpdate marks = tank.GetComponent<UnitPathfinderUpdate>();
        Seeker seeker = tank.GetComponent<Seeker>();
        Host.Frame();
        // At first the tank's graph update only has walkability changes switched on, and a path
        // through the tank's spot stays open.
        Assert.True(marks.GUO.modifyWalkability);
        Path open = seeker.StartPath(seeker.GetNewPath(new Vector3(0, 0, -8), new Vector3(0, 0, 8)), null, -1);
        Host.Frame();
        Assert.True(open.path.All(n => n.Walkable));
        Assert.Contains(open.vectorPath, p => Mathf.Abs(p.x) < 1 && Mathf.Abs(p.z) < 1);

        Assert.True(Host.RunUntil(() => !marks.GUO.modifyWalkability, 10));
        Path around = seeker.StartPath(seeker.GetNewPath(new Vector3(0, 0, -8), new Vector3(0, 0, 8)), null, -1);
        Host.Frame();
        // Once modifyWalkability has turned off, paths must keep at least 1.5 in x or 3 in z away
        // from the tank's ground.
        Assert.DoesNotContain(around.vectorPath, p => Mathf.Abs(p.x) < 1.5f && Mathf.Abs(p.z) < 3);

        tank.transform.position = new Vector3(5, 0, 0);
        Host.Frame();
        Path moved = seeker.StartPath(seeker.GetNewPath(new Vector3(-5, 0, -8), new Vector3(-5, 0, 8)), null, -1);
        Host.Frame();
        // After the tank moves to x = 5, a path along x = -5 runs straight, so the old ground is
        // free again.
        Assert.True(moved.vectorPath.All(p => p.x == moved.vectorPath[0].x));
    }

    [Fact]
    public void AnEnvironmentObjectSetsTheWalkabilityOfItsAreaAfterItsDelay()
    {
        World.Setup();
        World.Grid(Vector3.zero, 20, 20, 1, "Environment");
        GameObject rock = new GameObject("Rock");
        rock.layer = LayerMask.NameToLayer("Environment");
        rock.AddComponent<BoxCollider>().size = new Vector3(12, 2, 2);
        rock.AddComponent<EnvironmentPathfinderUpdate>().Delay = 1;
        Seeker seeker = new GameObject("Seeker").AddComponent<Seeker>();
        Host.Frame();
        Path around = seeker.StartPath(seeker.GetNewPath(new Vector3(0, 0, -8), new Vector3(0, 0, 8)), null, -1);
        Host.Frame();
        // Before the 1 s Delay, the path from z = -8 to 8 has to go around the 12-wide rock, past
        // |x| = 6.
        Assert.Contains(around.vectorPath, p => Mathf.Abs(p.x) > 6);

        Host.RunFor(1);
        Path through = seeker.StartPath(seeker.GetNewPath(new Vector3(0, 0, -8), new Vector3(0, 0, 8)), null, -1);
        Host.Frame();
        // After the delay, the same query runs straight at a single x.
        Assert.True(through.vectorPath.All(p => p.x == through.vectorPath[0].x));
    }
}
