using UnityEngine;
using System.Collections.Generic;

// The TerrainTreeReplacer component allows for overwriting <see cref="TreeReplacement"/>s directly in the game. This is not generally meant for production games, but can be very 
// beneficial for development purposes. <see cref="TerrainTreeReplacer"/> cannot be used to add new and unused tree prototypes, nor can it be used to add new trees. Therefore, 
// this component must be loaded before a terrain is loaded; set the Enabled-flag to false to prevent any modifications during Awake.
public class TerrainTreeReplacer : MonoBehaviour {
    public TreeReplacement[] Replacements;
    public bool Enabled = true;

    private Terrain Terrain {
        get {
            return gameObject.GetComponent<Terrain>();
        }
    }

    /// <summary>
    /// Rebuilds the whole tree instance list, changing only prototypeIndex where a replacement's
    /// Source matches the prefab.
    /// </summary>
    private void StartReplacement() {
        var terrain = Terrain;

        int replacedTrees = 0;
        var newTreeInstances = new List<TreeInstance>();

        for (int i = 0; i < terrain.terrainData.treeInstanceCount; ++i) {
            var treeInstance = terrain.terrainData.GetTreeInstance(i);
            // identify index of tree prototype currently used for the tree
            var prototype = terrain.terrainData.treePrototypes[treeInstance.prototypeIndex];
            var oldTreePrefab = prototype.prefab;

            // iterate through all replacements to find out whether this prototype should be replaced
            int oldPrototypeIndex = -1, newPrototypeIndex = -1;

            // The first matching replacement wins; later entries with the same Source are ignored.
            foreach (var replacement in Replacements) {
                if (replacement.Source == oldTreePrefab) {
                    oldPrototypeIndex = treeInstance.prototypeIndex;

                    // Dest must already be one of the terrain's prototypes; no new prototype is
                    // ever added.
                    for (int j = 0; j < terrain.terrainData.treePrototypes.Length; ++j) {
                        if (terrain.terrainData.treePrototypes[j].prefab == replacement.Dest) {
                            newPrototypeIndex = j;
                            break;
                        }
                    }

                    break;
                }
            }

            // if a replacement is required, a new tree instance is added, which shares the 
            // same properties of the old but is based on a different prefab.
            if (oldPrototypeIndex >= 0) {
                // One missing Dest aborts the whole pass, so the terrain is left untouched.
                if (newPrototypeIndex < 0) {
                    Debug.LogWarning("Did not find the appropriate tree prototype for some tree replacements. Quitting");
                    return;
                }

                replacedTrees++;
                treeInstance.prototypeIndex = newPrototypeIndex;
                
                newTreeInstances.Add(treeInstance);
            }
            else {
                // if no replacement is intended for the old tree instance, we just copy it.
                newTreeInstances.Add(treeInstance);
            }
        }

        Debug.Log("Trees replaced: " + replacedTrees);
        // Assigned once at the end, after every tree has been checked.
        terrain.terrainData.treeInstances = newTreeInstances.ToArray();
    }

    public void Awake() {
        if (Enabled)
            StartReplacement();
    }
}
