/*
 * Sets the rear WheelCollider's steer angle to 90 degrees once at start.
 */
using UnityEngine;

public class RearWheelController : MonoBehaviour {
    public WheelCollider RearWheel;

    private void Start() {
        RearWheel.steerAngle = 90;
    }
}
