/*
 * Plays the configured sound on each cannon shot; loading the cannon stays silent.
 */
using UnityEngine;


public class PlayOnFireCannon : PlayOnBase, ICannonListener
{
    void ICannonListener.OnCannonLoaded() { }

    void ICannonListener.OnCannonShoot()
    {
        DoPlay();
    }
}
