/*
 * Base for spawners. In Start and then in every FixedUpdate, it asks the subclass for new spawns
 * and passes each one to every ISpawnExtension component on this object. It then destroys this
 * object if DestroyAfterSpawn is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SpawningPointBase : MonoBehaviour
{
    public bool DestroyAfterSpawn = true;

    protected abstract IEnumerable<GameObject> GetNewSpawns();

    void UpdateSpawning()
    {
        IEnumerable<GameObject> spawns = GetNewSpawns();
        ISpawnExtension[] extensions = gameObject.GetComponents<ISpawnExtension>();
        foreach (GameObject go in spawns)
        {
            foreach(ISpawnExtension extension in extensions)
                extension.OnNewSpawn(go);
        }
    }

    void UpdateDestroy()
    {
        // When false, the spawner stays and keeps polling GetNewSpawns on each physics step.
        if (DestroyAfterSpawn)
        {
            Destroy(gameObject);
        }
    }

    void FixedUpdate()
    {
        UpdateSpawning();
        UpdateDestroy();
    }

    protected virtual void StartSpawning()
    {
        UpdateSpawning();
        UpdateDestroy();
    }

    void Start()
    {
        StartSpawning();
    }
}
