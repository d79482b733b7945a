/*
 * Cannon steering commands: fire mode, constant or target horizontal turn in world or local
 * direction, constant or target vertical angle, target distance or position, visibility checks,
 * and readouts of readiness, direction and vertical angle.
 */
using UnityEngine;

public interface ICannonSteeringController {
    bool CannonReady { get; }

    Vector3 CannonDirection { get; }
    Vector3 LocalCannonDirection { get; }
    float CannonVerticalAngle { get; }
    
    void SetFireMode(FireMode mode);
    void SetConstantTurn(float turn);
    void SetTargetDirection(Vector3 direction);
    void SetLocalTargetDirection(Vector3 direction);
    void SetConstantVerticalTurn(float turn);
    void SetTargetVerticalAngle(float angle);
    void SetTargetDistance(float distance);
    void SetTargetPosition(Vector3 position);
    bool IsTargetVisible(Vector3 position);
    bool IsTargetVisible(GameObject target);
}
