/*
 * Aiming queries: visibility by point or object, blind-spot and striking distances, and angle and
 * muzzle slow-down corrections.
 */
using UnityEngine;

public interface ICannonAimController {
    bool HasVerticalTurn { get; }

    float BlindSpotDistance { get; }
    float StrikingDistance { get; }
    
    bool IsTargetVisible(Vector3 target);
    bool IsTargetVisible(GameObject target);
    
    float GetAngleCorrection(Vector3 direction);
    float GetVerticalAngleCorrection(float distance);
    float GetMuzzleSlowDown(float distance);
}
