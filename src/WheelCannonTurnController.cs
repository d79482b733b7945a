/*
 * Aims a hull-mounted cannon by turning the whole vehicle with opposite wheel torques on its two
 * sides. SetCannonTurn stores a value clamped to -1..1. Every tick UpdateTurn reads the body's yaw
 * rate, applies motor torque while the rate is below the target and brake torque while it is
 * above, and spreads both over the wheels of each side. The cannon direction is the vehicle's
 * forward axis flattened to the horizontal plane.
 */
using UnityEngine;

public class WheelCannonTurnController : MonoBehaviour, ICannonTurnController {
	
	public float CannonTurn;
	public Vector3 _CannonAnchor = new Vector3(0, 0, 0);
	public WheelCollider[] LeftWheels;
	public WheelCollider[] RightWheels;
	public float MaxTorque = 1000.0f;
	public float MaxBrake = 1000.0f;
	public float MaxSpeed = 10.0f;
	public float SpeedFalloff = 2.0f;
	
	private bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }
	
	public Vector3 CannonAnchor {
		get {
			return gameObject.transform.TransformPoint(_CannonAnchor);
		}
	}
	
	public Vector3 CannonDirection {
		get {
			var dir = gameObject.transform.forward;
			dir.y = 0;
			return dir.normalized;
		}
	}
	
	public void SetCannonTurn(float turn) {
		CannonTurn = Mathf.Max(-1.0f, Mathf.Min(1.0f, turn));
	}
	
	private float CurrentTurnSpeed {
		get {
			var rigidbody = gameObject.GetComponent<Rigidbody>();
			// Yaw rate magnitude in degrees per second: pi rad/s gives 180.
			return Mathf.Abs(rigidbody.angularVelocity.y) / (2*Mathf.PI) * 360;
		}
	}
	private float CurrentTorque {
		get {
			
			var curSpeed = CurrentTurnSpeed;
			var maxSpeed = Mathf.Abs(CannonTurn) * MaxSpeed;
			
			// Torque ramps down over SpeedFalloff degrees per second below the target. With
			// MaxSpeed 10, turn 1 and a current rate of 9, torque is 1000 * (10-9)/2 = 500; at 10
			// or faster it is 0.
			return MaxTorque * Mathf.Max(0.0f, Mathf.Min(1.0f, (maxSpeed - curSpeed)/SpeedFalloff));
		}
	}
	
	private float CurrentLeftTorque {
		get {
			// The sides get opposite torques of half the total each, so the hull spins in place.
			// Mathf.Sign gives 1 for zero input, but the torque is then 0 because the target rate
			// is 0.
			return Mathf.Sign(CannonTurn) * CurrentTorque / 2.0f;
		}
	}
	private float CurrentRightTorque {
		get {
			return -Mathf.Sign(CannonTurn) * CurrentTorque / 2.0f;
		}
	}
	
	private float CurrentBrake {
		get {
			// A near-zero input applies the full brake to hold the heading. Otherwise the brake
			// ramps up as the rate exceeds the target: 11 against 10 gives 1000 * 0.5 = 500.
			if (Mathf.Abs(CannonTurn) < 0.01f) return MaxBrake;
			
			var curSpeed = CurrentTurnSpeed;
			var maxSpeed = Mathf.Abs(CannonTurn) * MaxSpeed;
			
			return MaxBrake * Mathf.Max(0.0f, Mathf.Min(1.0f, (curSpeed - maxSpeed)/SpeedFalloff));
		}
	}
	
	private float CurrentLeftBrake {
		get {
			return CurrentBrake / 2.0f;
		}
	}
	private float CurrentRightBrake {
		get {
			return CurrentBrake / 2.0f;
		}
	}
	
	private void UpdateTurn() {
		var torque = CurrentLeftTorque;
		var brake = CurrentLeftBrake;
		foreach(var wheel in LeftWheels) {
			// Each side's half is divided among that side's wheels, so 500 over 2 wheels is 250
			// each.
			wheel.motorTorque = torque / LeftWheels.Length;
			wheel.brakeTorque = brake / LeftWheels.Length;
		}
		
		var rtorque = CurrentRightTorque;
		var rbrake = CurrentRightBrake;
		foreach(var wheel in RightWheels) {
			wheel.motorTorque = rtorque / RightWheels.Length;
			wheel.brakeTorque = rbrake / RightWheels.Length;
		}
	}
	
	private void FixedUpdate() {
		if (UseFixedUpdate) {
			UpdateTurn();
		}
	}
	
	private void Update() {
		if (!UseFixedUpdate) {
			UpdateTurn();
		}
	}
}
