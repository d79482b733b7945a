/*
 * Receives a newly spawned GameObject through OnNewSpawn.
 */
using UnityEngine;

public interface ISpawnExtension {
    void OnNewSpawn(GameObject spawn);
}
