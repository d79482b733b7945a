using UnityEngine;

// This script mostly serves the demonstration purpose.
// Normally, terrains would have to be modified in a much finer way than with this controller.
// The original height map of the terrain is saved on Awake and restored on destruction, so that
// modifications on the height map do not persist.
public class TerrainController : MonoBehaviour {
    /// <summary>
    /// Looked up on every access, so each use costs a GetComponent call; cache the Terrain locally
    /// inside loops.
    /// </summary>
    private Terrain Terrain {
        get {
            return gameObject.GetComponent<Terrain>();
        }
    }

    // This is a dummy function which just calls Terrain.SetHeights with unmodified data.
    private void TouchHeightMap() {
        // Writing an empty region back forces the terrain to refresh, which matters after tree
        // instances change.
        var t = Terrain;
        var heights = t.terrainData.GetHeights(0, 0, 0, 0);
        t.terrainData.SetHeights(0, 0, heights);
    }

    private float GetHeight(Vector3 position) {
        var td = Terrain.terrainData;
        var heightPos = WorldToHeightPosition(position);
	    // Rounds to the nearest heightmap sample; the terrain's world y is added so the result is
	    // a world height.
	    return td.GetHeight(Mathf.RoundToInt(heightPos.x), Mathf.RoundToInt(heightPos.z)) + gameObject.transform.position.y;
    }

    public delegate float DistanceFunc(float dist, float height);

    /// <summary>
    /// distFunc gets the distance in world units and the current world height, and returns the new
    /// world height for that sample.
    /// </summary>
    public void SetHeightMap(Vector3 position, float radius, DistanceFunc distFunc) {
        var td = Terrain.terrainData;

        // The box is radius on each side, and samples in it are kept by dist <= radius.
        var topLeft = WorldToHeightPosition(new Vector3(position.x - radius, 0, position.z - radius));
        var bottomRight = WorldToHeightPosition(new Vector3(position.x + radius, 0, position.z + radius));

        // Floor and ceil widen the box to whole samples, clamped to the heightmap near its edges.
        int startX = Mathf.Max(0, Mathf.FloorToInt(topLeft.x));
        int startZ = Mathf.Max(0, Mathf.FloorToInt(topLeft.z));

        int endX = Mathf.Min(td.heightmapWidth - 1, Mathf.CeilToInt(bottomRight.x));
        int endZ = Mathf.Min(td.heightmapHeight - 1, Mathf.CeilToInt(bottomRight.z));

        // GetHeights returns [z, x], so the loop writes heights[z - startZ, x - startX].
        var heights = td.GetHeights(startX, startZ, endX - startX + 1, endZ - startZ + 1);

        for (int x = startX; x <= endX; ++x) {
            for (int z = startZ; z <= endZ; ++z) {
                var wp = HeightToWorldPosition(new Vector3(x, 0, z));
                wp.y = GetHeight(wp);

                var dist = Vector3.Distance(position, wp);
                if (dist <= radius) {
                    var newAmount = distFunc(dist, wp.y);
                    // Converts a world height back to the normalised 0..1 range: e.g. terrain y
                    // 10, size.y 600, new height 70 gives 0.1.
                    heights[z - startZ, x - startX] = (newAmount - gameObject.transform.position.y) / td.size.y;
                }
            }
        }

        td.SetHeights(startX, startZ, heights);
    }

    public void SetHeightMap(Vector3 position, float radius, float amount) {
        // Flattens to one absolute world height, whatever the current height.
        SetHeightMap(position, radius, (dist, height) => amount);
    }

    public void ShiftHeightMap(Vector3 position, float radius, float amount) {
        // Raises or lowers each sample by amount relative to its current height.
        SetHeightMap(position, radius, (dist, height) => height + amount);
    }

    public Vector3 TerrainToWorldPosition(Vector3 position) {
        var td = Terrain.terrainData;
        var terrainPosition = gameObject.transform.position;
        // Terrain coordinates are 0..1 across the terrain size; e.g. x 0.5 on a 1000-wide terrain
        // at x 0 is world x 500.
        return Vector3.Scale(td.size, position) + terrainPosition;
    }

    public Vector3 WorldToTerrainPosition(Vector3 position) {
        var td = Terrain.terrainData;
        var terrainPosition = gameObject.transform.position;
        return Vector3.Scale(new Vector3(1/td.size.x, 1/td.size.y, 1/td.size.z), position - terrainPosition);
    }

    public Vector3 TerrainToHeightPosition(Vector3 position) {
        var td = Terrain.terrainData;
        // Only x and z are scaled to heightmap samples; y stays unchanged.
        return new Vector3(position.x * (td.heightmapWidth - 1), position.y, position.z * (td.heightmapHeight - 1));
    }

    public Vector3 WorldToHeightPosition(Vector3 position) {
        var td = Terrain.terrainData;
        position = WorldToTerrainPosition(position);
        // y is left in normalised terrain units, not sample units.
        return new Vector3(position.x * (td.heightmapWidth - 1), position.y, position.z * (td.heightmapHeight - 1));
    }

    public Vector3 HeightToTerrainPosition(Vector3 position) {
        var td = Terrain.terrainData;
        return new Vector3(position.x / (td.heightmapWidth - 1), position.y, position.z / (td.heightmapHeight - 1));
    }
    public Vector3 HeightToWorldPosition(Vector3 position) {
        var td = Terrain.terrainData;
        var xy = new Vector3(position.x / (td.heightmapWidth - 1), position.y, position.z / (td.heightmapHeight - 1));
        return TerrainToWorldPosition(xy);
    }

    /// <summary>
    /// Full heightmap saved on Awake, so later edits can be reverted on destroy.
    /// </summary>
    private float[,] OldHeightMap;

    private void BackupTerrainData() {
        var td = Terrain.terrainData;
        OldHeightMap = td.GetHeights(0, 0, td.heightmapWidth, td.heightmapHeight);
    }

    private void OnDestroy() {
        var td = Terrain.terrainData;
        // Writes the saved map back so height changes made in play mode are not kept in the
        // terrain asset.
        td.SetHeights(0, 0, OldHeightMap);
    }

    private void Awake() {
        BackupTerrainData();
    }
}
