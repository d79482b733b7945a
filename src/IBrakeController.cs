/*
 * Brake amount, read through Brake and set through SetBrake.
 */
using UnityEngine;

public interface IBrakeController {
    float Brake { get; }

    void SetBrake(float brake);
}
