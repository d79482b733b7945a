/*
 * Receives the other GameObject through OnUnitCollision.
 */
using UnityEngine;

public interface IUnitCollisionListener {
    void OnUnitCollision(GameObject other);
}
