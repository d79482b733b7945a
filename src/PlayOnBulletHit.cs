/*
 * Plays the configured sound whenever a bullet collision is reported.
 */
using UnityEngine;

public class PlayOnBulletHit : PlayOnBase, IBulletCollisionListener
{
    void IBulletCollisionListener.OnBulletCollision(Collision collision)
    {
        DoPlay();
    }
}
