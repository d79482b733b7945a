/*
 * Holds a brake level and spreads the matching brake torque over the unit's wheels every tick, in
 * FixedUpdate under super speed and in Update otherwise. SetBrake is ignored once the unit is dead
 * or immobilized. Death or immobilization sets the brake to 1, so such a unit stays fully braked.
 */
using UnityEngine;

public class UnitBrakeController : MonoBehaviour, IDeathListener, IBrakeController, IImmobilizeListener {
	
	public float _Brake;
	
	public WheelCollider[] LeftWheels;
	public WheelCollider[] RightWheels;
	public float MaxBrakeTorque = 10000.0f;
	
	public float Brake { get { return _Brake; } private set { _Brake = value; } }
	
	private bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }
	
	private IDeathController DeathController { get { return gameObject.GetComponent<IDeathController>(); } }
	private IImmobilizable Immobilizable { get { return gameObject.GetComponent<IImmobilizable>(); } }
	
	private bool IsDead { get { return DeathController.IsDead; } }
	/// <summary>
	/// A unit without an IImmobilizable component counts as never immobilized.
	/// </summary>
	private bool IsImmobilized { 
		get {
			var immobilizable = Immobilizable;
			return immobilizable != null ? immobilizable.IsImmobilized : false;
		}
	}
	
	public void SetBrake(float brake) {
		if (IsDead || IsImmobilized) { return; }
		
		Brake = brake;
	}
	
	/// <summary>
	/// Brake is not clamped here. A brake of 1 with the default MaxBrakeTorque gives 10000.
	/// </summary>
	public float BrakeTorque { get { return MaxBrakeTorque * Brake; } }
	
	public void OnDeath() {
		Brake = 1.0f;
	}
	
	public void OnImmobilized(bool value) {
		if (value) {
			Brake = 1.0f;
		}
	}

#region Trigger updates
	
	private void UpdateWheelBrake() {
		// The total is split evenly over all wheels on both sides: 10000 over 4 wheels gives 2500
		// each.
		var allWheelsNum = LeftWheels.Length + RightWheels.Length;
		foreach(var wheel in LeftWheels) {
			wheel.brakeTorque = BrakeTorque / allWheelsNum;
		}
		foreach(var wheel in RightWheels) {
			wheel.brakeTorque = BrakeTorque / allWheelsNum;
		}
	}
	
	private void FixedUpdate() {
		if (UseFixedUpdate) {
			UpdateWheelBrake();
		}
	}
	
	private void Update() {
		if (!UseFixedUpdate) {
			UpdateWheelBrake();
		}
	}
	
#endregion
}
