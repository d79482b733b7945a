/*
 * Registers each newly spawned object with TrumpManager under the configured Team.
 */
using UnityEngine;

public class SpawnRegisterTeam : MonoBehaviour, ISpawnExtension
{
    public GameTeam Team;

    void ISpawnExtension.OnNewSpawn(GameObject spawn)
    {
        TrumpManager.Instance.RegisterWithTeam(spawn, Team);
    }
}
