/*
 * Spawns, once, every unit listed in Map. Each unit's prefab is looked up through
 * SpawnableUnitRegistry, and the unit is placed on a grid centred on this object's position. Each
 * spawn gets Team through IdentTeamAssignment, and AlreadySpawned makes later calls return
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapSpawningPoint : SpawningPointBase
{
    public float WidthSeparation = 5;
    public float DepthSeparation = 5;
    public float Height = 0.1f;
    public GameTeam Team;
    public bool AlreadySpawned = false;
    public SpawnMap Map;

    Vector3 GetSpawningPosition(SpawnMap.Entry entry)
    {
        float y = Height;
        // Land mines sit at ground level, and all other units use Height.
        if(entry.UnitIdent.UnitType == UnitType.LandMine)
        {
            y = 0;
        }
        // Map coordinates are shifted by half the map size to centre the map on this object.
        // Example: Map.Width 10, X 3 and WidthSeparation 5 give x = 5 * (3 - 5) = -10.
        Vector3 localPosition = new Vector3(
            WidthSeparation * (entry.X - Map.Width / 2f),
            y,
            DepthSeparation * (entry.Z - Map.Height / 2f));
        // Only the position is added, so this object's rotation and scale do not affect placement.
        Vector3 position = localPosition + transform.position;
        return position;
    }

    protected override IEnumerable<GameObject> GetNewSpawns()
    {
        if(AlreadySpawned)
        {
            return new List<GameObject>();
        }
        AlreadySpawned = true;
        SpawnableUnitRegistry registry = SpawnableUnitRegistry.Instance;

        List<GameObject> spawns = new List<GameObject>();
        foreach(SpawnMap.Entry entry in Map.Units)
        {
            Vector3 position = GetSpawningPosition(entry);
            SpawnableUnit spawnable = registry.FindSpawnable(entry.UnitIdent);
            GameObject prefab = registry.GetSpawnablePrefab(spawnable);
            GameObject genericSpawn = Instantiate(prefab, position, transform.rotation);
            spawns.Add(genericSpawn);

            IdentTeamAssignment teamSetter = genericSpawn.GetComponent<IdentTeamAssignment>();
            if (teamSetter == null)
                teamSetter = genericSpawn.AddComponent<IdentTeamAssignment>();

            teamSetter.Team = Team;
        }
        return spawns;
    }

    void StartMap()
    {

    }
    protected override void StartSpawning()
    {
        StartMap();
        base.StartSpawning();
    }
}
