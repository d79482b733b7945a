/*
 * When hit by a bullet, detonates this object's explosive at the average of the collision's
 * contact points.
 */
using UnityEngine;

public class ExplodeOnBulletCollision : MonoBehaviour, IBulletCollisionListener
{
    void IBulletCollisionListener.OnBulletCollision(Collision collision)
    {
        var position = GetExplosionPosition(collision);
        Explosive.Explode(position);
    }

    Vector3 GetExplosionPosition(Collision collision)
    {
        Vector3 pos = new Vector3(0, 0, 0);
        // Averaging needs at least one contact, so an empty contact list throws instead of
        // dividing by zero.
        if (collision.contacts.Length == 0)
        {
            throw new System.ArgumentException();
        }
        foreach (var contact in collision.contacts)
        {
            pos += contact.point;
        }
        return pos / collision.contacts.Length;
    }

    IExplosive Explosive
    {
        get
        {
            return gameObject.GetComponent<IExplosive>();
        }
    }
}
