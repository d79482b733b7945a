/*
 * Plays the configured sound when immobilization is switched on, but not when it is switched off.
 */
using UnityEngine;


public class PlayOnImmobilized : PlayOnBase, IImmobilizeListener
{
    void IImmobilizeListener.OnImmobilized(bool value)
    {
        if (value)
        {
            DoPlay();
        }
    }
}
