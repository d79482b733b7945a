/*
 * Moves this object and its child hierarchy to a named physics layer, either immediately or after
 * Delay seconds, skipping listed objects and their subtrees. Each rigidbody met on the way can
 * receive new drag values. It can also get a lowered depenetration speed, which a coroutine
 * restores after DepenetrationDelay seconds.
 */
using UnityEngine;
using System.Collections;

public class ChangeLayerBase : MonoBehaviour
{
    public float Delay;

    public string LayerName;

    public GameObject[] SkipLayerChange;

    public bool UseDrag;

    public float AngularDrag;

    public float Drag;

    public float MaxDepenetrationVelocity = 2;

    public bool UseDepenetrationLimit = true;

    public float DepenetrationDelay = 3;
    
    IEnumerator RestoreDepenetrationVelocity(GameObject root, float original)
    {
        yield return new WaitForSeconds(DepenetrationDelay);
        if (root != null)
        {
            var body = root.GetComponent<Rigidbody>();
            if (body != null)
            {
                body.maxDepenetrationVelocity = original;
            }
        }
    }

    void RecursiveChangeLayer(GameObject root, int layer)
    {
        // A skipped object's children are not visited either, because the return comes before the
        // recursion.
        if (System.Array.IndexOf(SkipLayerChange, root) != -1)
        {
            return;
        }

        Rigidbody body = root.GetComponent<Rigidbody>();
        if (body != null)
        {
            if (UseDepenetrationLimit)
            {
                var original = body.maxDepenetrationVelocity;
                // Capping depenetration speed keeps bodies that suddenly overlap after the layer
                // change from being pushed apart violently.
                body.maxDepenetrationVelocity = MaxDepenetrationVelocity;
                StartCoroutine(RestoreDepenetrationVelocity(root, original));
            }

            if (UseDrag)
            {
                body.angularDrag = AngularDrag;
                body.drag = Drag;
            }
        }

        root.layer = layer;
        foreach (Transform child in root.transform)
        {
            RecursiveChangeLayer(child.gameObject, layer);
        }
    }

    IEnumerator DoChangeLayerDelay()
    {
        yield return new WaitForSeconds(Delay);
        RecursiveChangeLayer(gameObject, LayerMask.NameToLayer(LayerName));
    }

    protected void DoChangeLayer()
    {
        // Delays under a millisecond count as zero and run within this call instead of starting a
        // coroutine.
        if (Delay < 0.001f)
        {
            RecursiveChangeLayer(gameObject, LayerMask.NameToLayer(LayerName));
        } 
        else
        {
            StartCoroutine(DoChangeLayerDelay());
        }
    }
}
