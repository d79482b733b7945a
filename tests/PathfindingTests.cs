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
        Assert.True(Host.RunUntil(() => steering.Path != null, 1));
        return steering.Path;
    }

    private static float SegmentSum(Path path)
    {
        float sum = 0;
        for (int i = 1; i < path.vectorPath.Count; i++)
        {
            sum += Vector3.Distance(path.vectorPath[i - 1], path.vectorPath[i]);
        }
        return sum;
    }

    [Fact]
    public void AUnitOrderedBehindAWallGetsAPathAroundIt()
    {
        UnitSteeringController steering = TankBehindWall();
        Path path = PathTo(steering, new Vector3(0, 0, 30));

        Assert.False(path.error);
        Assert.True(Vector3.Distance(path.vectorPath.Last(), new Vector3(0, 0, 30)) < 1.5f);
        Assert.Contains(path.vectorPath, p => Mathf.Abs(p.x) > 10 && Mathf.Abs(p.z - 10) < 1);
        Assert.DoesNotContain(path.vectorPath, p => Mathf.Abs(p.x) < 10.5f && Mathf.Abs(p.z - 10) < 1);
        Assert.Equal(SegmentSum(path), path.GetTotalLength(), 3);
        Assert.Equal(path.path.Count, path.vectorPath.Count);
        for (int i = 1; i < path.path.Count; i++)
        {
            Assert.True(path.path[i].ContainsConnection(path.path[i - 1]));
        }
    }

    [Fact]
    public void ATrackedGraphUpdateChangesTheNextPathAndItsRevertRestoresTheFirst()
    {
        UnitSteeringController steering = TankBehindWall();
        Vector3 target = new Vector3(0, 0, 30);
        Path first = PathTo(steering, target);
        float side = Mathf.Sign(first.vectorPath.First(p => Mathf.Abs(p.z - 10) < 1).x);

        GraphUpdateObject block = new GraphUpdateObject(new Bounds(new Vector3(side * 20, 1, 10), new Vector3(20, 4, 4)));
        block.modifyWalkability = true;
        block.setWalkability = false;
        block.updatePhysics = false;
        block.trackChangedNodes = true;
        AstarPath.active.UpdateGraphs(block);
        Path detour = PathTo(steering, target);
        Assert.Equal(-side, Mathf.Sign(detour.vectorPath.First(p => Mathf.Abs(p.z - 10) < 1).x));

        block.RevertFromBackup();
        Path again = PathTo(steering, target);
        Assert.Equal(first.vectorPath, again.vectorPath);
    }
}
