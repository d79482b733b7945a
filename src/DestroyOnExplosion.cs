/*
 * Destroys this object Delay seconds after any explosion notification.
 */
using UnityEngine;

public class DestroyOnExplosion : MonoBehaviour, IExplosionListener
{
    public float Delay = 2f;

    void IExplosionListener.OnExplosion(Vector3 position)
    {
        Destroy(gameObject, Delay);
    }
}
