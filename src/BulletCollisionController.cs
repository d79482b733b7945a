/*
 * Turns physics collisions into bullet-collision notifications for both the struck object's
 * listeners and this object's own listeners. It ignores repeated contacts with an object already
 * hit and, when MultiHit is off, any hit after the first.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletCollisionController : MonoBehaviour
{
    bool AlreadyHit;

    HashSet<GameObject> HitObjects;

    public bool MultiHit = true;

    void Hit(Collision collision)
    {
        AlreadyHit = true;
        var comps = collision.gameObject.GetComponents<IBulletCollisionListener>();
        // The struck object is recorded so that later contacts with it are ignored.
        HitObjects.Add(collision.gameObject);
        foreach (var comp in comps)
        {
            comp.OnBulletCollision(collision);
        }
        var ownComps = gameObject.GetComponents<IBulletCollisionListener>();
        foreach (var comp in ownComps)
        {
            comp.OnBulletCollision(collision);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (HitObjects.Contains(collision.gameObject))
        {
            return;
        }

        if (!AlreadyHit || MultiHit)
        {
            Hit(collision);
        }
    }

    void Awake()
    {
        HitObjects = new HashSet<GameObject>();
    }
}
