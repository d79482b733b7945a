/*
 * Schedules this object's destruction DestroyDelay seconds after a bullet collision. When
 * MakeKinematic is set, it also freezes the rigidbody so physics no longer moves the object in the
 * meantime.
 */
using UnityEngine;

public class DestroyOnBulletCollision : MonoBehaviour, IBulletCollisionListener
{
    public bool MakeKinematic = false;

    public float DestroyDelay = 0.5f;

    void IBulletCollisionListener.OnBulletCollision(Collision collision)
    {
        Destroy(gameObject, DestroyDelay);
        if (MakeKinematic)
        {
            Rigidbody body = gameObject.GetComponent<Rigidbody>();
            if (body != null)
            {
                body.isKinematic = true;
            }
        }
    }
}
