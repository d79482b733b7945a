/*
 * Position, direction, velocity, speed and maximum speed readouts.
 */
using UnityEngine;

public interface IVehicleController {
    Vector3 Position { get; }
    Vector3 Direction { get; }
    Vector3 Velocity { get; }

    float Speed { get; }
    float MaxSpeed { get; }
}
