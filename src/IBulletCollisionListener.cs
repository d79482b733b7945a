/*
 * Receives a Unity Collision through OnBulletCollision.
 */
using UnityEngine;

public interface IBulletCollisionListener {
    void OnBulletCollision(Collision collision);
}
