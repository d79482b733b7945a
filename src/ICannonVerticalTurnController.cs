/*
 * Vertical angle with its minimum and maximum, and a turn setter.
 */
using UnityEngine;

public interface ICannonVerticalTurnController {
    float CannonVerticalAngle { get; }

    float CannonMinAngle { get; }
    float CannonMaxAngle { get; }

    void SetCannonVerticalTurn(float turn);
}
