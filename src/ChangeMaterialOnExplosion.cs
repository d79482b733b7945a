/*
 * On explosion, replaces every material slot of each renderer in this object's hierarchy with a
 * single Material. Only objects recorded as descendants at Awake are changed. Children attached
 * later, and their subtrees, are left as they are.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeMaterialOnExplosion : MonoBehaviour, IExplosionListener
{
    public Material Material;

    HashSet<GameObject> OriginalComponents;

    void IExplosionListener.OnExplosion(Vector3 position)
    {
        DoChangeMaterial(gameObject, Material);
    }

    void DoChangeMaterial(GameObject root, Material material)
    {
        // Returning here also skips the whole subtree below an unrecorded object.
        if (!OriginalComponents.Contains(root))
        {
            return;
        }

        Renderer renderer = root.GetComponent<Renderer>();
        if (renderer != null)
        {
            // renderer.materials returns a copy of the array, so the edited array must be assigned
            // back to take effect.
            Material[] newMaterials = renderer.materials;
            for (int i = 0; i < newMaterials.Length; i++)
            {
                newMaterials[i] = material;
            }
            renderer.materials = newMaterials;
        }
        foreach (Transform child in root.transform)
        {
            DoChangeMaterial(child.gameObject, material);
        }
    }

    void GatherComponents(GameObject root)
    {
        OriginalComponents.Add(root);
        foreach(Transform child in root.transform)
        {
            GatherComponents(child.gameObject);
        }
    }

    void SetupOriginal()
    {
        OriginalComponents = new HashSet<GameObject>();
        GatherComponents(gameObject);
    }

    void Awake()
    {
        SetupOriginal();
    }
}
