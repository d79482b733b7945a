/*
 * Replaces painted terrain trees near a point with instantiated prefab trees.
 * GetTreeIndicesByCoords finds standing trees within a radius using a grid index built in Awake.
 * AddRealTree spawns the prototype's prefab at the tree's world position with its scale and tint,
 * and RemoveTreeAtIndex shrinks the painted tree to zero and drops it from the grid. Replacement
 * runs around each terrain collision point and once in Awake around PreAddCenter. Removals mark
 * the terrain dirty, and a throttled update then calls SetHeights with an empty block. OnDestroy
 * puts back the tree instances saved in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// Just for demonstration purposes. This script assumes that all trees should fall
// once something collides with the terrain. In a real game, fall models would have to be treated much
// differently, probably as prefabs with animations.
public class TerrainTreeController : MonoBehaviour {
    private Terrain Terrain {
        get {
            return gameObject.GetComponent<Terrain>();
        }
    }

    /// <summary>
    /// World-unit radius used for replacement on terrain collisions.
    /// </summary>
    private float TreeRadius = 3.5f;

    /// <summary>
    /// The grid covers normalized terrain coordinates 0 to 1 in (250 + 1) squared cells. A tree at
    /// normalized x 0.5 rounds to cell 125.
    /// </summary>
    private int TreeIndexResolution = 250;
    private List<int>[,] TreeIndexByCoords;

    private float LastHeightMapUpdate;
    private float HeightMapUpdateFrequency = 0.5f;
    /// <summary>
    /// Set by removals and cleared only once UpdateHeightMap has written to the terrain.
    /// </summary>
    private bool HeightMapDirty;

    private bool UseFixedUpdate {
        get {
            return GameSpeedManager.Instance.SuperSpeed;
        }
    }

    private TreeInstance[] OldTreeInstances;

    // This is worst-case linear --- if all trees are within the specified radius.
    // The actual runtime is supposed to be much better.
    private List<int> GetTreeIndicesByCoords(Vector3 position, float radius) {
        // Floor and ceil widen the box by a whole cell, and the bounds are clamped to 0 to
        // TreeIndexResolution. For example, on a 1000-wide terrain at the origin, x = 500 with
        // radius 3.5 spans normalized 0.4965 to 0.5035, which gives cells 124 to 126.
        var topLeft = WorldCoordsToTreeCoords(new Vector3(position.x - radius, 0, position.z - radius));
        var bottomRight = WorldCoordsToTreeCoords(new Vector3(position.x + radius, 0, position.z + radius));

        int startX = Mathf.FloorToInt(topLeft.x * TreeIndexResolution);
        startX = Mathf.Max(0, startX);
        int startZ = Mathf.FloorToInt(topLeft.z * TreeIndexResolution);
        startZ = Mathf.Max(0, startZ);

        int endX = Mathf.CeilToInt(bottomRight.x * TreeIndexResolution);
        endX = Mathf.Min(TreeIndexResolution, endX);
        int endZ = Mathf.CeilToInt(bottomRight.z * TreeIndexResolution);
        endZ = Mathf.Min(TreeIndexResolution, endZ);

        var indices = new List<int>();

        var terrain = Terrain;

        for (int x = startX; x <= endX; ++x) {
            for (int z = startZ; z <= endZ; ++z) {
                var treeIndices = TreeIndexByCoords[x, z];

                if (treeIndices == null)
                    continue;

                foreach (var treeIndex in treeIndices) {
                    var treeInstance = terrain.terrainData.GetTreeInstance(treeIndex);
                    var distance = GetTreeDistance(position, treeInstance);

                    // The distance test is strict, and the height check skips trees that have
                    // already been shrunk by RemoveTreeAtIndex.
                    if (distance < radius && treeInstance.heightScale > 0.01f)
                        indices.Add(treeIndex);
                }
            }
        }

        return indices;
    }

    /// <summary>
    /// Only horizontal distance counts, because both heights are zeroed.
    /// </summary>
    private float GetTreeDistance(Vector3 position, TreeInstance treeInstance) {
        var treeCoords = TreeCoordsToWorldCoords(treeInstance.position);

        position.y = 0;
        treeCoords.y = 0;

        return Vector3.Distance(position, treeCoords);
    }

    /// <summary>
    /// Tree positions are normalized to terrain size, so scaling by the size and adding the terrain
    /// origin gives world coordinates; WorldCoordsToTreeCoords below is the inverse.
    /// </summary>
    private Vector3 TreeCoordsToWorldCoords(Vector3 coords) {
        var terrainSize = Terrain.terrainData.size;
        var terrainPosition = gameObject.transform.position;
        return Vector3.Scale(terrainSize, coords) + terrainPosition;
    }

    private Vector3 WorldCoordsToTreeCoords(Vector3 coords) {
        var terrainSize = Terrain.terrainData.size;
        var terrainPosition = gameObject.transform.position;
        return Vector3.Scale(new Vector3(1 / terrainSize.x, 1 / terrainSize.y, 1 / terrainSize.z), coords - terrainPosition);
    }

    /// <summary>
    /// The instance is shrunk rather than deleted, so tree indices stay valid for the grid and the
    /// saved snapshot.
    /// </summary>
    private void RemoveTreeAtIndex(int index) {
        var terrain = Terrain;
        var instance = terrain.terrainData.GetTreeInstance(index);

        // shrink the tree
        instance.heightScale = 0;
        instance.widthScale = 0;

        terrain.terrainData.SetTreeInstance(index, instance);

        // Uses the same rounding and clamping as StartTreeIndex, so it finds the cell the tree was
        // filed under.
        var x = Mathf.RoundToInt(instance.position.x * TreeIndexResolution);
        x = Mathf.Max(0, Mathf.Min(TreeIndexResolution, x));
        var z = Mathf.RoundToInt(instance.position.z * TreeIndexResolution);
        z = Mathf.Max(0, Mathf.Min(TreeIndexResolution, z));

        var lookupList = TreeIndexByCoords[x, z];
        if (lookupList != null)
            lookupList.Remove(index);

        TouchHeightMap();
    }

    /// <summary>
    /// Reads the instance's scale, so it must run before RemoveTreeAtIndex zeroes that scale. The
    /// prefab needs a Renderer, and its rotation is always zero.
    /// </summary>
    private GameObject AddRealTree(int treeIndex) {
        var terrain = Terrain;
        var instance = terrain.terrainData.GetTreeInstance(treeIndex);
        var instanceCoordinates = TreeCoordsToWorldCoords(instance.position);

        // create tree
        var rotation = 0f;
        var rotationAngle = Quaternion.AngleAxis(rotation, Vector3.up);

        var prefab = terrain.terrainData.treePrototypes[instance.prototypeIndex].prefab;
        var newTree = (GameObject) GameObject.Instantiate(prefab, instanceCoordinates, rotationAngle);

        newTree.transform.localScale = new Vector3(instance.widthScale, instance.heightScale, instance.widthScale);
        newTree.GetComponent<Renderer>().material.color *= instance.color;

        return newTree;
    }

    public void OnTerrainCollision(GameObject g, Vector3 position) {
        // add real trees
        AddRealTrees(position);
    }

    private void TouchHeightMap() {
        HeightMapDirty = true;
    }

    private void UpdateHeightMap() {
        // Because Awake sets LastHeightMapUpdate to -1, the first dirty flush is never delayed.
        // After that, flushes happen at most every HeightMapUpdateFrequency seconds.
        if (HeightMapDirty && Time.time - LastHeightMapUpdate > HeightMapUpdateFrequency) {
            var t = Terrain;
            var heights = t.terrainData.GetHeights(0, 0, 0, 0);
            t.terrainData.SetHeights(0, 0, heights);

            HeightMapDirty = false;
            LastHeightMapUpdate = Time.time;
        }
    }

    private void FixedUpdate() {
        if (UseFixedUpdate)
            UpdateHeightMap();
    }

    private void Update() {
        if (!UseFixedUpdate)
            UpdateHeightMap();
    }

    // add pre-configured number of trees
    public bool UsePreAdd = true;
    /// <summary>
    /// World-space center of the area replaced in Awake.
    /// </summary>
    public Vector3 PreAddCenter = new Vector3(500, 0, 500);
    public float PreAddRadius = 300;

    // The maximum radius for replacing normal trees with real trees. This is
    // meant for an easy runtime reference for scripts. This is for instance
    // used by the terrain occlusion culling script. The maximum radius must be 
    // set to such a value such that the redraw radius lies within the radius
    // in which trees can be entirely replaced.
    public float MaxAddRadius = 300;

    /// <summary>
    /// Shows the pre-add area in the editor.
    /// </summary>
    private void OnDrawGizmosSelected() {
        DebugExtension.DrawCircle(PreAddCenter, PreAddRadius);
    }

    public void ReplaceWithRealTrees(Vector3 position, float radius) {
        var trees = GetTreeIndicesByCoords(position, radius);

        // Adds before removing, for the ordering reason given at AddRealTree.
        foreach (var tree in trees) {
            AddRealTree(tree);
            RemoveTreeAtIndex(tree);
        }
    }

    private void PreAddTrees() {
        if (!UsePreAdd)
            return;

        ReplaceWithRealTrees(PreAddCenter, PreAddRadius);
    }

    /// <summary>
    /// Returns the spawned objects in the same order as the found indices.
    /// </summary>
    private List<GameObject> AddRealTrees(Vector3 position) {
        var trees = GetTreeIndicesByCoords(position, TreeRadius);
        var models = new List<GameObject>();
        foreach (var tree in trees) {
            var model = AddRealTree(tree);
            models.Add(model);
            RemoveTreeAtIndex(tree);
        }

        return models;
    }

    private void StartTreeIndex() {
        // The array has one extra row and column so that clamped index TreeIndexResolution is
        // valid.
        TreeIndexByCoords = new List<int>[TreeIndexResolution+1, TreeIndexResolution+1];

        var terrain = Terrain;
        for (int i = 0; i < terrain.terrainData.treeInstanceCount; ++i) {
            var treeInstance = terrain.terrainData.GetTreeInstance(i);
            // Trees with near-zero scale are never indexed, so they cannot be found or replaced.
            if (treeInstance.heightScale < 0.01f || treeInstance.widthScale < 0.01f)
                continue;

            var x = Mathf.RoundToInt(treeInstance.position.x * TreeIndexResolution);
            x = Mathf.Max(0, Mathf.Min(TreeIndexResolution, x));
            var z = Mathf.RoundToInt(treeInstance.position.z * TreeIndexResolution);
            z = Mathf.Max(0, Mathf.Min(TreeIndexResolution, z));

            if (TreeIndexByCoords[x, z] == null)
                TreeIndexByCoords[x, z] = new List<int>();

            TreeIndexByCoords[x, z].Add(i);
        }
    }

    /// <summary>
    /// Any tree with either scale below 0.01 gets a random scale between 0.9 and 1.1 before the
    /// snapshot is taken, so trees restored on destroy are all standing.
    /// </summary>
    private void BackupTreeData() {
        var terrain = Terrain;
        for (int i = 0; i < terrain.terrainData.treeInstanceCount; ++i) {
            var treeInstance = terrain.terrainData.GetTreeInstance(i);

            // modify scale to avoid distinction. However, only do for trees that are already really small (are already fallen).
            // Therefore, Wind effects can still be applied, not that this would make much sense on fallen trees.
            if (treeInstance.heightScale < 0.01f || treeInstance.widthScale < 0.01f) {
                treeInstance.heightScale = 1f * Random.Range(0.9f, 1.1f);
                treeInstance.widthScale = 1f * Random.Range(0.9f, 1.1f);

                terrain.terrainData.SetTreeInstance(i, treeInstance);
            }
        }

        OldTreeInstances = terrain.terrainData.treeInstances;
        TouchHeightMap();
    }

    private void OnDestroy() {
        var terrain = Terrain;
        terrain.terrainData.treeInstances = OldTreeInstances;
    }

    /// <summary>
    /// The order matters: tiny trees are reset before the grid is built so they get indexed, and
    /// PreAddTrees needs the grid.
    /// </summary>
    private void Awake() {
        BackupTreeData();
        StartTreeIndex();

        LastHeightMapUpdate = -1f;

        PreAddTrees();
    }
}
