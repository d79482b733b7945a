/*
 * On death, runs the inherited layer change, which Delay can postpone.
 */
using UnityEngine;

public class ChangeLayerOnDeath : ChangeLayerBase, IDeathListener
{
    void IDeathListener.OnDeath()
    {
        DoChangeLayer();
    }
}
