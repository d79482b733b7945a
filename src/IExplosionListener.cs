/*
 * Receives an explosion position through OnExplosion.
 */
using UnityEngine;

public interface IExplosionListener {
    void OnExplosion(Vector3 position);
}
