/*
 * At Start, launches a coroutine that waits Delay seconds and then detonates this object's
 * explosive, which is looked up when the wait ends.
 */
using UnityEngine;
using System.Collections;

public class ExplodeAfterDelay : MonoBehaviour
{
    public float Delay = 3f;

    IExplosive Explosive
    {
        get
        {
            return gameObject.GetComponent<IExplosive>();
        }
    }

    IEnumerator ExplodeDelay()
    {
        yield return new WaitForSeconds(Delay);
        Explosive.Explode();
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(ExplodeDelay());
    }
}
