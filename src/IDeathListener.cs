/*
 * Receives a callback through OnDeath.
 */
using UnityEngine;

public interface IDeathListener {
    void OnDeath();
}
