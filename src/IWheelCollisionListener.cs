/*
 * Receives a WheelHit and the wheel's owning GameObject.
 */
using UnityEngine;

public interface IWheelCollisionListener {
    void OnWheelCollision(WheelHit wheelHit, GameObject wheelOwner);
}
