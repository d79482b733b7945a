/*
 * Raises and lowers a cannon by driving the motor of the HingeJoint on the Cannon object.
 * SetCannonVerticalTurn clamps its input to -1..1 and at once rewrites the motor speed and the
 * joint limits. The limits are the negated angle range, so the joint stays between -CannonMaxAngle
 * and -CannonMinAngle.
 */
using UnityEngine;

public class HingeJointCannonVerticalTurnController : MonoBehaviour, ICannonVerticalTurnController {
	
	public GameObject Cannon;
	public float CannonVerticalTurn;
	public float _CannonMinAngle;
	public float _CannonMaxAngle = 45.0f;
	public float MaxSpinSpeed = 3.0f;
	
	public float CannonMinAngle { get { return _CannonMinAngle; } }
	public float CannonMaxAngle { get { return _CannonMaxAngle; } }
	
	public void SetCannonVerticalTurn(float turn) {
		CannonVerticalTurn = Mathf.Max(-1.0f, Mathf.Min(1.0f, turn));
		OnTurnUpdate();
	}
	
	/// <summary>
	/// Unsigned angle between the barrel and its horizontal projection, so it reads the same above
	/// and below the horizon.
	/// </summary>
	public float CannonVerticalAngle {
		get {
			var dir = Cannon.transform.forward;
			return Vector3.Angle(dir, new Vector3(dir.x, 0, dir.z));
		}
	}
	
	private void OnTurnUpdate() {
		var hingeJoint = Cannon.GetComponent<HingeJoint>();
		var motor = hingeJoint.motor;
		// The input sign is inverted: turn 0.5 with MaxSpinSpeed 3 gives -1.5. Motor and limits
		// are struct copies and must be assigned back to take effect.
		motor.targetVelocity = MaxSpinSpeed * -CannonVerticalTurn;
		hingeJoint.motor = motor;
		JointLimits limits =  hingeJoint.limits;
		limits.max = -CannonMinAngle;
		limits.min = -CannonMaxAngle;
		hingeJoint.limits = limits;
		hingeJoint.useMotor = true;
	}
	
}
