/*
 * Engine RPM with its bounds, and a throttle setter.
 */
using UnityEngine;

public interface IEngineController {
    float EngineRPM { get; }

    float MaxEngineRPM { get; }    
    float MinEngineRPM { get; }    

    float Throttle { get; }

    void SetThrottle(float throttle);
}
