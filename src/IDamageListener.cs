/*
 * Receives a damage amount through OnDamage.
 */
using UnityEngine;

public interface IDamageListener {
    void OnDamage(float amount);
}
