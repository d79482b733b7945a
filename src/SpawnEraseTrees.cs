/*
 * Clears trees and rocks around each new spawn. Nearby terrain trees go to ReplaceWithRealTrees,
 * and then Environment-layer root objects tagged Tree or Rock inside a tall capsule of EraseRadius
 * are destroyed.
 */
using UnityEngine;


public class SpawnEraseTrees : MonoBehaviour, ISpawnExtension
{
    TerrainTreeController TerrainTreeController { get{ return TerrainObject.GetComponent<TerrainTreeController>(); } }
    public GameObject TerrainObject;
    public float EraseRadius = 5;
    
    void ISpawnExtension.OnNewSpawn(GameObject spawn)
    {
        TerrainTreeController.ReplaceWithRealTrees(spawn.transform.position, EraseRadius);
        Collider[] colliders = Physics.OverlapCapsule(spawn.transform.position - new Vector3(0, 20, 0), spawn.transform.position + new Vector3(0, 100, 0), EraseRadius);
        foreach(Collider collider in colliders)
        {
            // Uses the hierarchy root so the whole object is checked and destroyed, even when the
            // overlapping collider sits on a child.
            GameObject go = collider.gameObject.transform.root.gameObject;
            if (go.layer == LayerMask.NameToLayer("Environment"))
            {
                if(go.tag == "Tree" || go.tag == "Rock")
                {
                    Destroy(go);
                }
            }
        }
    }
}
