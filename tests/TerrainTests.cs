/*
 * Covers terrain side effects: explosions sinking a bowl into the height map, direct height-map
 * edits, terrain trees turned into real trees around a point, tree prototype replacement, trees
 * falling from explosions or units, and mesh deformations blended and baked on wreck and tree
 * meshes. Field sets up the world with an active terrain, and Ground reads world height as the
 * sampled height plus the terrain's y position. Two tests check that terrain changes are undone
 * once the controller that made them is destroyed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J10: the terrain's height map, terrain trees made real, falling trees and mesh deformations.</summary>
public class TerrainTests
{
    private static GameObject Field()
    {
        World.Setup();
        GameObject terrain = Scenes.Field();
        Scenes.Activate();
        return terrain;
    }

    private static float Ground(Vector3 position)
    {
        Terrain terrain = Terrain.activeTerrain;
        return terrain.SampleHeight(position) + terrain.transform.position.y;
    }

    [Fact]
    public void AnExplosionSinksACosineBowlThatGoesWhenTheTerrainControllerDoes()
    {
        GameObject terrain = Field();
        GameObject shell = new GameObject("Shell");
        shell.AddComponent<UnitExplosiveController>();
        LowerTerrainOnExplosion lower = shell.AddComponent<LowerTerrainOnExplosion>();
        lower.Radius = 10;
        lower.Amount = 2;
        // With radius 10 and amount 2, the height at distance d is 10 - 2·cos(d/10·π/2), with
        // samples 200/64 = 3.125 units apart: sample 45 at the centre gives 8, and samples 46 and
        // 48, one and three steps (9.375) away, follow the curve.
        shell.GetComponent<UnitExplosiveController>().Explode(new Vector3(40.625f, 0, 0));

        TerrainData data = terrain.GetComponent<Terrain>().terrainData;
        Assert.Equal(8, data.GetHeight(45, 32), 2);
        Assert.Equal(10 - 2 * Mathf.Cos(200 / 64f / 10 * Mathf.PI / 2), data.GetHeight(46, 32), 2);
        Assert.Equal(10 - 2 * Mathf.Cos(3 * 200 / 64f / 10 * Mathf.PI / 2), data.GetHeight(48, 32), 2);
        // A point 12.5 units from the centre lies outside the radius and keeps ground height 0.
        Assert.Equal(0, Ground(new Vector3(53.125f, 0, 0)), 3);

        // Destroying TerrainController restores the original heights a frame later.
        Object.Destroy(terrain.GetComponent<TerrainController>());
        Host.Frame();
        Assert.Equal(0, Ground(new Vector3(40.625f, 0, 0)), 3);
    }

    [Fact]
    public void TheHeightMapFlattensAndShiftsUpToItsEdges()
    {
        GameObject terrain = Field();
        TerrainController controller = terrain.GetComponent<TerrainController>();
        // SetHeightMap sets ground 3 within radius 8; ShiftHeightMap lowers it by 1 to 2, while
        // (20, 0, 20), about 28 units away, stays at 0, and the edit at x = 99 still applies near
        // the map's edge.
        controller.SetHeightMap(Vector3.zero, 8, 3);
        Assert.Equal(3, Ground(Vector3.zero), 2);
        controller.ShiftHeightMap(Vector3.zero, 8, -1);
        Assert.Equal(2, Ground(Vector3.zero), 2);
        Assert.Equal(0, Ground(new Vector3(20, 0, 20)), 2);
        controller.SetHeightMap(new Vector3(99, 0, 0), 8, 3);
        Assert.Equal(3, Ground(new Vector3(99, 0, 0)), 2);
    }

    [Fact]
    public void TerrainTreesBecomeRealAroundASpawnOrAnImpactAndComeBackWhenTheControllerGoes()
    {
        GameObject terrain = Field();
        TerrainTreeController trees = terrain.GetComponent<TerrainTreeController>();
        TerrainData data = terrain.GetComponent<Terrain>().terrainData;
        Assert.Empty(Object.FindObjectsOfType<TreeFallController>());

        // One tree lies within radius 5 of the point: the one at (-20, 0, 40), 2 units away,
        // becomes a GameObject with a TreeFallController and a green-tinted material, and its
        // terrain instance 10 is hidden by a height scale of 0.
        trees.ReplaceWithRealTrees(new Vector3(-20, 0, 38), 5);
        GameObject tree = Object.FindObjectsOfType<TreeFallController>().Single().gameObject;
        Assert.Equal(new Vector3(-20, 0, 40), tree.transform.position);
        Assert.Equal(0, data.GetTreeInstance(10).heightScale);
        Assert.Equal(Color.white * new Color(0.2f, 0.5f, 0.2f), tree.GetComponent<Renderer>().material.color);

        // A collision near another tree makes one more real; a collision at the origin adds none.
        trees.OnTerrainCollision(null, new Vector3(22, 0, 28));
        Assert.Equal(2, Object.FindObjectsOfType<TreeFallController>().Length);
        trees.OnTerrainCollision(null, new Vector3(0, 0, 0));
        Assert.Equal(2, Object.FindObjectsOfType<TreeFallController>().Length);

        // Destroying the controller sets instance 10 back to a height scale of 1.
        Object.Destroy(trees);
        Host.Frame();
        Assert.Equal(1, data.GetTreeInstance(10).heightScale);
    }

    [Fact]
    public void ABattleReplacesTheTreesAroundItsCentreBeforeTheUnitsSpawn()
    {
        World.StartIn("Sandbox");
        // Starting a battle from the sandbox makes 12 trees real and hides every terrain tree
        // instance, checked as soon as an active terrain exists.
        GameManager.Instance.GoToGamePlay();
        Assert.True(Host.RunUntil(() => Terrain.activeTerrain != null, 3));
        Assert.Equal(12, Object.FindObjectsOfType<TreeFallController>().Length);
        Assert.All(Terrain.activeTerrain.terrainData.treeInstances, t => Assert.Equal(0, t.heightScale));
    }

    [Fact]
    public void TheReplacerSwapsPrototypesAndLeavesTheTerrainAloneWhenADestinationIsMissing()
    {
        World.Setup();
        GameObject pine = Prefabs.NewPrefab("Pine", 0);
        Host.MarkPrefab(pine);
        // Runs twice: with the pine among the prototypes, each instance moves to index 1 when the
        // object activates; without it, the instances keep index 0.
        foreach (bool known in new[] { true, false })
        {
            GameObject go = new GameObject("Terrain");
            go.SetActive(false);
            TerrainData data = new TerrainData();
            data.treePrototypes = known ? new[] { new TreePrototype { prefab = Prefabs.Tree }, new TreePrototype { prefab = pine } } : new[] { new TreePrototype { prefab = Prefabs.Tree } };
            data.treeInstances = new[] { new TreeInstance { prototypeIndex = 0, heightScale = 1 }, new TreeInstance { prototypeIndex = 0, heightScale = 1 } };
            go.AddComponent<Terrain>().terrainData = data;
            go.AddComponent<TerrainTreeReplacer>().Replacements = new[] { new TreeReplacement { Source = Prefabs.Tree, Dest = pine } };
            go.SetActive(true);
            Assert.All(data.treeInstances, t => Assert.Equal(known ? 1 : 0, t.prototypeIndex));
        }
    }

    [Fact]
    public void TreesFallOnceFromAnExplosionOrAUnitDrivingIn()
    {
        World.Setup();
        GameObject tree = Object.Instantiate(Prefabs.Tree, new Vector3(0, 0, 0), Quaternion.identity);
        tree.AddComponent<TreeFallOnExplosion>();
        tree.AddComponent<UnitExplosiveController>();
        GameObject crown = new GameObject("Crown");
        crown.transform.SetParent(tree.transform, false);
        crown.AddComponent<SphereCollider>().isTrigger = true;
        crown.GetComponent<SphereCollider>().radius = 3;
        crown.AddComponent<TreeFallOnTrigger>().Layers = LayerMask.GetMask("Unit");
        // A tree stays kinematic until an explosion marks it fallen and hands it to physics.
        Assert.True(tree.GetComponent<Rigidbody>().isKinematic);

        tree.GetComponent<UnitExplosiveController>().Explode();
        Assert.True(tree.GetComponent<TreeFallController>().AlreadyFallen);
        Assert.False(tree.GetComponent<Rigidbody>().isKinematic);

        // The copied crown is a 3-unit trigger for the Unit layer; two frames without units leave
        // the tree standing, and a light tank spawned 3 units away topples it within two frames.
        GameObject other = Object.Instantiate(Prefabs.Tree, new Vector3(20, 0, 0), Quaternion.identity);
        GameObject otherCrown = Object.Instantiate(crown, other.transform);
        otherCrown.transform.localPosition = Vector3.zero;
        Host.Frames(2);
        Assert.False(other.GetComponent<TreeFallController>().AlreadyFallen);
        GameObject tank = EngineTests.Spawn(GameTeam.TeamRed, UnitType.LightTank, new Vector3(23, 0, 0));
        tank.GetComponent<TankIntelligence>().enabled = false;
        Host.Frames(2);
        Assert.True(other.GetComponent<TreeFallController>().AlreadyFallen);
    }

    [Fact]
    public void MeshDeformationsBlendIntoOneBakedMeshSharedByEqualStates()
    {
        World.Setup();
        Mesh box = new Mesh();
        box.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 1, 1), new Vector3(0.5f, 2, -1) };
        GameObject[] wrecks = new GameObject[2];
        string name = System.Guid.NewGuid().ToString();
        // Both wrecks get the same deformation name and amount 0.5, which shows as blend-shape
        // weight 50, and they share one skinned mesh.
        for (int i = 0; i < 2; i++)
        {
            GameObject go = new GameObject("Wreck");
            go.SetActive(false);
            go.AddComponent<MeshFilter>().sharedMesh = box;
            WreckMeshDeformation wreck = go.AddComponent<WreckMeshDeformation>();
            wreck._DeformationName = name;
            wreck._DeformationAmount = 0.5f;
            go.AddComponent<MeshDeformer>();
            go.SetActive(true);
            wrecks[i] = go;
        }
        Host.Frame();
        SkinnedMeshRenderer skinned = wrecks[0].GetComponent<SkinnedMeshRenderer>();
        Assert.Equal(50, skinned.GetBlendShapeWeight(0));
        Assert.Same(skinned.sharedMesh, wrecks[1].GetComponent<SkinnedMeshRenderer>().sharedMesh);
        // After 0.6 seconds the skinned renderer is off and a child with a baked mesh, shared by
        // both wrecks, takes over; each baked vertex is its base vertex plus half the computed
        // deformation.
        Host.RunFor(0.6f);

        Assert.False(skinned.enabled);
        Mesh baked = wrecks[0].transform.Cast<Transform>().First().GetComponent<MeshFilter>().sharedMesh;
        Assert.Same(baked, wrecks[1].transform.Cast<Transform>().First().GetComponent<MeshFilter>().sharedMesh);
        WreckMeshDeformation deformation = wrecks[0].GetComponent<WreckMeshDeformation>();
        Vector3 expected = box.vertices[1] + deformation.ComputeDeformation(1, box.vertices[1]) * 0.5f;
        Assert.True(Vector3.Distance(expected, baked.vertices[1]) < 1e-4f);

        GameObject other = new GameObject("Other");
        other.AddComponent<MeshFilter>().sharedMesh = box;
        other.AddComponent<WreckMeshDeformation>();
        other.AddComponent<WreckMeshDeformation>()._DeformationName = name;
        other.AddComponent<MeshDeformer>();
        // Raising the amount to 1 brings the skinned renderer back at weight 100 and deactivates
        // the baked child within one frame.
        deformation._DeformationAmount = 1;
        Host.Frame();
        Assert.True(skinned.enabled);
        Assert.Equal(100, skinned.GetBlendShapeWeight(0));
        Assert.False(wrecks[0].transform.Cast<Transform>().First().gameObject.activeSelf);
    }

    [Fact]
    public void DependantAndTreeDeformationsComputeFromTheirBase()
    {
        World.Setup();
        GameObject go = new GameObject("Wreck");
        WreckMeshDeformation first = go.AddComponent<WreckMeshDeformation>();
        DependantWreckMeshDeformation second = go.AddComponent<DependantWreckMeshDeformation>();
        second.MeshDeformation = first;
        Vector3 p = new Vector3(0.3f, 1, 2);
        Vector3 d1 = first.ComputeDeformation(0, p);
        // The dependant's delta at p equals its base's delta at the already moved point p + d1,
        // and ComputeDeformations fills each slot with the single-point result.
        Assert.Equal(d1 + first.ComputeDeformation(0, p + d1), d1 + second.ComputeDeformation(0, p));
        Vector3[] deltas = new Vector3[1];
        second.ComputeDeformations(new[] { p }, deltas);
        Assert.Equal(second.ComputeDeformation(0, p), deltas[0]);

        BurntTreeMeshDeformation burnt = go.AddComponent<BurntTreeMeshDeformation>();
        // Burnt-tree examples: (1, 0, 0) moves by -0.66 in x, and (5, 3, 0) moves by (-4, 0, 0).
        Assert.Equal(-0.66f, burnt.ComputeDeformation(0, new Vector3(1, 0, 0)).x, 3);
        Assert.Equal(new Vector3(-4, 0, 0), burnt.ComputeDeformation(0, new Vector3(5, 3, 0)));

        GameObject tree = Object.Instantiate(Prefabs.Tree, Vector3.zero, Quaternion.identity);
        tree.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { p, Vector3.up } };
        TreeTimberMeshDeformation timber = tree.AddComponent<TreeTimberMeshDeformation>();
        tree.AddComponent<MeshDeformer>();
        // Timber deformation is needed only once the tree leans: upright it is not, and tilted 45
        // degrees about z it is, giving weight 25 after a frame; running ComputeDeformations
        // clears the need again.
        Assert.False(timber.ComputeDeformationsRequired);
        tree.transform.rotation = Quaternion.Euler(0, 0, 45);
        Assert.True(timber.ComputeDeformationsRequired);
        Host.Frame();
        Assert.Equal(25, tree.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0));
        timber.ComputeDeformations(new[] { p }, deltas);
        Assert.False(timber.ComputeDeformationsRequired);
        Assert.Equal(timber.ComputeDeformation(0, p), deltas[0]);
    }
}
