/*
 * Steering set by speed, direction, position or constant turn; Use flags accompany the turn,
 * direction and position values.
 */
using UnityEngine;

public interface ISteeringController {
    bool UseConstantTurn { get; }
    float ConstantTurn { get; }

    bool UseTargetDirection { get; }
    Vector3 TargetDirection { get; }

    bool UseTargetPosition { get; }
    Vector3 TargetPosition { get; }

    void SetTargetSpeed(float speed);    
    void SetTargetDirection(Vector3 direction);
    void SetConstantTurn(float turn);
    void SetTargetPosition(Vector3 position);
}
