/*
 * Keeps a smoothed velocity for a Rigidbody-driven unit and exposes its position, flattened
 * heading, forward speed and max speed. The velocity is blended in Update, or in FixedUpdate while
 * SuperSpeed is on.
 */
using UnityEngine;

public class UnitVehicleController : MonoBehaviour, IVehicleController {
	public Vector3 _Velocity = new Vector3(0.0f, 0.0f, 0.0f);
	public float _MaxSpeed = 45.0f;

	private bool UseFixedUpdate {
		get {
			return GameSpeedManager.Instance.SuperSpeed;
		}
	}
	
	private float TimeDelta {
		get {
			return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime;
		}
	}

	public Vector3 Velocity {
		get {
			return _Velocity;
		}
		private set {
			_Velocity = value;
		}
	}

	public Vector3 Position {
		get {
			return gameObject.transform.position;
		}
	}

	public Vector3 Direction {
		get {
			Vector3 dir = gameObject.transform.forward;
			dir.y = 0.0f;
			dir.Normalize();
			return dir;
		}
	}

	public float Speed {
		get {
			Rigidbody rb = gameObject.GetComponent<Rigidbody>();
			
			// Signed forward component of the smoothed velocity times 3.6; moving backwards gives
			// a negative speed.
			return Vector3.Dot(Velocity, rb.transform.forward) * 3.6f;
		}
	}

	public float MaxSpeed {
		get {
			return _MaxSpeed;
		}
	}

	public void UpdateVelocity() {
		Rigidbody rb = gameObject.GetComponent<Rigidbody>();
		Vector3 newVelocity = rb.velocity;

		// Update velocity to be velicity(n - 1) * (1.0f - dt) + velocity(n) * dt
		Velocity = Velocity * (1.0f - TimeDelta) + newVelocity * TimeDelta;
	}

	private void FixedUpdate() {
		if(UseFixedUpdate) {
			UpdateVelocity();
		}
	}

	private void Update() {
		if(!UseFixedUpdate) {
			UpdateVelocity();
		}
	}
}
