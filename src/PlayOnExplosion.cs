/*
 * Plays the configured sound whenever this object receives an explosion notification.
 */
using UnityEngine;

public class PlayOnExplosion : PlayOnBase, IExplosionListener
{
    void IExplosionListener.OnExplosion(Vector3 position)
    {
        DoPlay();
    }
}
