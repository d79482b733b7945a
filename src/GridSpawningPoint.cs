/*
 * Spawns, once, a grid of Prefab instances evenly spread over a Width by Depth rectangle in this
 * object's local space, and sets Team on each one. GetSpawningPosition maps grid indices to world
 * points for both the editor gizmos and GetNewSpawns, which SpawningPointBase calls.
 * AlreadySpawned makes every later call return nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GridSpawningPoint : SpawningPointBase
{
    public int VerticalCount = 10;
    public int HorizontalCount = 10;
    public float Width = 30;
    public float Depth = 30;
    public float Height = 0;
    public GameTeam Team;
    public GameObject Prefab;

    /// <summary>
    /// Set on the first spawn so that later calls from the base class's per-step polling return an
    /// empty list.
    /// </summary>
    public bool AlreadySpawned = false;

    Vector3 GetSpawningPosition(int x, int z)
    {
        float px, pz;
        // Indices are normalized to 0..1 across each axis, and a count of 1 centres that axis at
        // 0.5 instead of dividing by zero. Example: HorizontalCount 3 gives px 0, 0.5 and 1, which
        // with Width 30 puts x at 0, 15 and 30.
        if(HorizontalCount == 1)
            px = 0.5f;
        else
            px = x / (float)(HorizontalCount - 1);
        
        if (VerticalCount == 1)
            pz = 0.5f;
        else
            pz = z / (float)(VerticalCount - 1);

        // TransformPoint applies this object's position, rotation and scale, so the grid follows
        // the transform.
        Vector3 position = transform.TransformPoint(new Vector3(Width * px, Height, Depth * pz));
        return position;
    }


    private void OnDrawGizmos()
    {
        Debug.DrawLine(transform.TransformPoint(new Vector3(0, 0, 0)), transform.TransformPoint(new Vector3(Width, 0, 0)));
        Debug.DrawLine(transform.TransformPoint(new Vector3(0, 0, 0)), transform.TransformPoint(new Vector3(0, 0, Depth)));
        Debug.DrawLine(transform.TransformPoint(new Vector3(Width, 0, 0)), transform.TransformPoint(new Vector3(Width, 0, Depth)));
        Debug.DrawLine(transform.TransformPoint(new Vector3(0, 0, Depth)), transform.TransformPoint(new Vector3(Width, 0, Depth)));
        Debug.DrawLine(transform.TransformPoint(new Vector3(0, 0, 0)), transform.TransformPoint(new Vector3(Width, 0, Depth)));
        Debug.DrawLine(transform.TransformPoint(new Vector3(Width, 0, 0)), transform.TransformPoint(new Vector3(0, 0, Depth)));

        for(int x = 0; x < HorizontalCount; x++)
        {
            for(int z = 0; z < VerticalCount; z++)
            {
                Vector3 position = GetSpawningPosition(x, z);
                DebugExtension.DrawCircle(position, 1);
            }
        }

    }

    protected override IEnumerable<GameObject> GetNewSpawns()
    {
        if(AlreadySpawned)
        {
            return new List<GameObject>();
        }
        AlreadySpawned = true;

        List<GameObject> spawns = new List<GameObject>();
        for(int x = 0; x < HorizontalCount; x++)
        {
            for(int z = 0; z < VerticalCount; z++)
            {
                Vector3 position = GetSpawningPosition(x, z);
                GameObject genericSpawn = Instantiate(Prefab, position, transform.rotation);
                spawns.Add(genericSpawn);

                // Reuses an IdentTeamAssignment already on the prefab or adds one, so each spawn
                // ends with Team set.
                IdentTeamAssignment teamSetter = genericSpawn.GetComponent<IdentTeamAssignment>();
                if (teamSetter == null)
                    teamSetter = genericSpawn.AddComponent<IdentTeamAssignment>();

                teamSetter.Team = Team;
            }
        }
        return spawns;
    }
}
