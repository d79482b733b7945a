/*
 * Barrel position and direction, muzzle speed, settable slow-down, readiness flag, and CannonFire.
 */
using UnityEngine;

public interface ICannonFireController {
    Vector3 BarrelPosition { get; }
    Vector3 BarrelDirection { get; }
    float MuzzleSpeed { get; }
    float MuzzleSlowDown { get; set; }
    
    bool CannonReady { get; }

    void CannonFire();
}
