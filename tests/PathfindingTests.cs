/*
 * Orders a medium tank to a point behind a wall and checks that the path UnitSteeringController
 * produces goes round an end of the wall.
 */
using System.Linq;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>The pathfinding replacement as UnitSteeringController uses it.</summary>
public class PathfindingTests
{
    private static UnitSteeringController TankBehindWall()
    {
        World.Setup();
        // The 60 by 60 grid centred at z = 15 covers both the start at the origin and the target
        // at z = 30; the wall spans x from -10 to 10 at z = 10.
        World.Grid(new Vector3(0, 0, 15), 60, 60, 1, "Environment");
        GameObject wall = new GameObject("Wall");
        wall.layer = LayerMask.NameToLayer("Environment");
        wall.transform.position = new Vector3(0, 1.5f, 10);
        wall.AddComponent<BoxCollider>().size = new Vector3(20, 3, 1);
        GameObject tank = EngineTests.Spawn(GameTeam.TeamBlue, UnitType.MediumTank, Vector3.zero);
        tank.GetComponent<TankIntelligence>().enabled = false;
        Host.Frame();
        return tank.GetComponent<UnitSteeringController>();
    }

    private static Path PathTo(UnitSteeringController steering, Vector3 target)
    {
        steering.SetTargetDirection(Vector3.forward);
        steering.SetTargetPosition(target);
        // The path is not ready at once, so frames run for up to one second until Path is set.
        Assert.True(Host.RunUntil(() => steering.Path != null, 1));
        return steering.Path;
    }

    [Fact]
    public void AUnitOrderedBehindAWallGetsAPathAroundIt()
    {
        UnitSteeringController steering = TankBehindWall();
        Path path = PathTo(steering, new Vector3(0, 0, 30));

        Assert.True(Vector3.Distance(path.vectorPath.Last(), new Vector3(0, 0, 30)) < 1.5f);
        // A point with |x| > 10 near z = 10 passes an end of the wall, and no point there may lie
        // within 10.5 of the centre line, half a unit beyond the wall's half-width.
        Assert.Contains(path.vectorPath, p => Mathf.Abs(p.x) > 10 && Mathf.Abs(p.z - 10) < 1);
        Assert.DoesNotContain(path.vectorPath, p => Mathf.Abs(p.x) < 10.5f && Mathf.Abs(p.z - 10) < 1);
    }
}
