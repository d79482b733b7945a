/*
 * Steers the wheels of a tracked vehicle from the left and right transmission ratios of the
 * gearbox component on the same object, and passes ground contacts with objects on the "Unit"
 * layer to a listener on the touched object. Depending on the game-speed manager's SuperSpeed
 * flag, the work runs once per frame or once per physics step. Track geometry uses only the first
 * and last wheel of each array, so both arrays need at least one wheel.
 */
using UnityEngine;

public class TankWheelController : MonoBehaviour {

	public WheelCollider[] LeftWheels;
	public WheelCollider[] RightWheels;
	
	private bool UseFixedUpdate {
		get {
			return GameSpeedManager.Instance.SuperSpeed;
		}
	}

	private WheelCollider FirstLeft {
		get {
			return LeftWheels[0];
		}
	}

	private WheelCollider FirstRight {
		get {
			return RightWheels[0];
		}
	}

	private WheelCollider LastLeft {
		get {
			int lastIndex = LeftWheels.Length - 1;
			return LeftWheels[lastIndex];
		}
	}

	private WheelCollider LastRight {
		get {
			int lastIndex = RightWheels.Length - 1;
			return RightWheels[lastIndex];
		}
	}

	private Vector3 LeftTrackCenter {
		get {
			Vector3 first = FirstLeft.transform.position;
			Vector3 last = LastLeft.transform.position;
			return (first + last) / 2;
		}
	}

	private Vector3 RightTrackCenter {
		get {
			Vector3 first = FirstRight.transform.position;
			Vector3 last = LastRight.transform.position;
			return (first + last) / 2;
		}
	}

	private Vector3 TrackCenter {
		get {
			return (LeftTrackCenter + RightTrackCenter) / 2;
		}
	}

	private float LeftTrackMagnitude {
		get {
			Vector3 first = FirstLeft.transform.position;
			Vector3 last = LastLeft.transform.position;
			return (first - last).magnitude;
		}
	}

	private float RightTrackMagnitude {
		get {
			Vector3 first = FirstRight.transform.position;
			Vector3 last = LastRight.transform.position;
			return (first - last).magnitude;
		}
	}

	private float TrackDistance {
		get {
			return (LeftTrackCenter - RightTrackCenter).magnitude;
		}
	}

	/// <summary>
	/// Returns 0 when there is no turning point. Otherwise the wheel's distance from its track
	/// midpoint is made negative when the wheel is nearer the last wheel, and its distance to the
	/// turning point is made negative when turning right; the result is minus the arcsine of their
	/// ratio, in degrees. Example: 1 unit from the midpoint and 2 from the turning point gives
	/// asin(0.5) = 30, so -30 degrees.
	/// </summary>
	private float GetSteerAngle(Vector3? relative, WheelCollider wheel, WheelCollider[] allWheels) {
		if (relative == null) {
			return 0;
		}
		Vector3 C = (Vector3)relative;
		Vector3 A = allWheels[0].transform.position;
		Vector3 B = allWheels[allWheels.Length - 1].transform.position;
		Vector3 AB = (A + B) / 2;
		Vector3 D = wheel.transform.position;
		float MagnitudeOD = (D - AB).magnitude;
		if ((A - D).magnitude > (B - D).magnitude) {
			MagnitudeOD *= -1;
		}
		float MagnitudeOC = (D - C).magnitude;
		if (TurningRight) {
			MagnitudeOC *= -1;
		}
		return -Mathf.Asin(MagnitudeOD / MagnitudeOC) * 180 / Mathf.PI;
	}

    /// <summary>
    /// The component is looked up on every access, and each transmission or turning query makes a
    /// new lookup.
    /// </summary>
    private IGearboxController GearboxController {
        get {
            return gameObject.GetComponent<IGearboxController>();
        }
    }

    private float LeftTransmission {
        get {
            IGearboxController gearbox = GearboxController;
            return gearbox.GetLeftTransmissionForIndex(gearbox.CurrentGearIndex,
                                                       gearbox.CurrentTurnIndex);
        }
    }

    private float RightTransmission { 
        get {
            IGearboxController gearbox = GearboxController;
            return gearbox.GetRightTransmissionForIndex(gearbox.CurrentGearIndex,
                                                       gearbox.CurrentTurnIndex);
        }
    }

    /// <summary>
    /// Uses the same 0.01 margin as SteerCenter, so a ratio gap that small counts as driving
    /// straight.
    /// </summary>
    private bool TurningRight {
        get {
            float correlation = LeftTransmission - RightTransmission;
            return correlation > 0.01f;
        }
    }

    private bool TurningLeft {
        get {
            float correlation = RightTransmission - LeftTransmission;
            return correlation > 0.01f;
        }
    }

	/// <summary>
	/// Returns null, meaning no steering, when the ratios differ by less than 0.01. Otherwise the
	/// point lies on the line through both track centers, where track speeds scale with distance.
	/// Example: left 1 and right 0.5 give a factor of 0.5 / 0.5 = 1, a point one track gap beyond
	/// the right track.
	/// </summary>
	private Vector3? SteerCenter {
		get {
			float correlation = LeftTransmission - RightTransmission;
			Vector3 omega = RightTrackCenter;
			Vector3 bigomega = LeftTrackCenter;
			if (Mathf.Abs(correlation) < 0.01) {
				return null;
			}
			return omega + (omega - bigomega) * RightTransmission / correlation;
		}
	}

	/// <summary>
	/// The turning point is computed once and shared by every wheel.
	/// </summary>
	private void UpdateAngle() {
		Vector3? steerCenter = SteerCenter;
		WheelCollider[] allLefts = LeftWheels;
		WheelCollider[] allRights = RightWheels;
		
		foreach (WheelCollider left in allLefts) {
			left.steerAngle = GetSteerAngle(steerCenter, left, allLefts);
		}
		foreach (WheelCollider right in allRights) {
			right.steerAngle = GetSteerAngle(steerCenter, right, allRights);
		}
	}

	private void CollideWheel(WheelCollider wheel) {
		WheelHit hit;
		if (!wheel.GetGroundHit(out hit)) {
			return;
		}
		GameObject go = hit.collider.gameObject;
		// Contacts with objects outside the "Unit" layer are ignored.
		if (LayerMask.NameToLayer("Unit") != go.layer) {
			return;
		}
		IWheelCollisionListener listener = go.GetComponent<IWheelCollisionListener>();
		if (listener != null) {
			listener.OnWheelCollision(hit, gameObject);
		}
	}

	/// <summary>
	/// Only grounded wheels are checked, and CollideWheel still returns early if no ground hit is
	/// reported.
	/// </summary>
	private void UpdateCollision() {
		foreach (WheelCollider left in LeftWheels) {
			if (left.isGrounded) {
				CollideWheel(left);
			}
		}
		foreach (WheelCollider right in RightWheels) {
			if (right.isGrounded) {
				CollideWheel(right);
			}
		}
	}

	private void DoUpdate () {
		UpdateAngle();
		
		UpdateCollision();
	}
	
	/// <summary>
	/// FixedUpdate and Update test the same flag in opposite ways, so the work runs in only one of
	/// the two loops.
	/// </summary>
	private void FixedUpdate () {
		
		if (UseFixedUpdate) {
			DoUpdate();
		}
	}
	
	private void Update () {
		
		if (!UseFixedUpdate) {
			DoUpdate();
		}
	}
}
