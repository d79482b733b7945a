/*
 * Reports whether dead, and Die switches to dead.
 */
using UnityEngine;

public interface IDeathController {
    bool IsDead { get; }

    void Die(); 
}
