/*
 * Registers each newly spawned object with TargetManager as a target.
 */
using UnityEngine;


public class SpawnRegisterTarget : MonoBehaviour, ISpawnExtension
{
    void ISpawnExtension.OnNewSpawn(GameObject spawn)
    {
        TargetManager.Instance.RegisterTarget(spawn);
    }
}
