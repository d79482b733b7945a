/*
 * On death, detonates the explosive component found on this object.
 */
using UnityEngine;

public class ExplodeOnDeath : MonoBehaviour, IDeathListener
{
    void IDeathListener.OnDeath()
    {
        Explosive.Explode();
    }

    IExplosive Explosive
    {
        get
        {
            return gameObject.GetComponent<IExplosive>();
        }
    }
}
