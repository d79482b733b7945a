/*
 * Turns high-level orders into per-tick commands for the turn, vertical-turn and fire controllers.
 * The Set methods only switch mode flags and store targets. Each tick, DoUpdate fires if the fire
 * mode allows it, then picks one horizontal mode (constant turn or target direction) and one
 * vertical mode (constant, angle or distance). Target-position mode overrides both axes: it
 * derives a direction and a distance and runs both target updates.
 */
using UnityEngine;

public class CannonSteeringController : MonoBehaviour, ICannonSteeringController {

	private bool UseFixedUpdate {
		get {
			return GameSpeedManager.Instance.SuperSpeed;
		}
	}

	// Constant turning rates
	public float ConstantTurn;
	public float ConstantVerticalTurn;
	public FireMode FireMode;

	// Target direction the cannon has to turn towards
	public bool UseTargetDirection;
	public bool UseTargetPosition;
	public bool UseTargetVerticalAngle;
	public bool UseTargetDistance;
	public bool IsLocalTargetDirection;
	public float TargetVerticalAngle;
	public float TargetDistance;
	public Vector3 TargetDirection = new Vector3(1, 0, 0);
	public Vector3 TargetPosition = new Vector3(0, 0, 0);
	/// <summary>
	/// Angle errors are divided by this and then clamped to [-1, 1] to give a turn rate. With 1,
	/// any error of 1° or more turns at full rate, and 0.4° gives 0.4.
	/// </summary>
	public float TurnFalloff = 1.0f;

	public Vector3 CannonDirection {
		get {
			return this.CannonTurnController.CannonDirection;
		}
	}
	/// <summary>
	/// Cannon direction in this object's local frame, flattened and normalised.
	/// </summary>
	public Vector3 LocalCannonDirection {
		get {
			Vector3 direction = this.gameObject.transform.InverseTransformDirection (this.CannonDirection);
			direction.y = 0;
			return direction.normalized;
		}
	}

	/// <summary>
	/// Returns 0 when the unit has no vertical turn controller.
	/// </summary>
	public float CannonVerticalAngle {
		get {
			ICannonVerticalTurnController cvtc = CannonVerticalTurnController;
			if (cvtc == null) {
				return 0;
			}
			return cvtc.CannonVerticalAngle;
		}
	}

	private ICannonFireController CannonFireController {
		get {
			return this.gameObject.GetComponent<ICannonFireController>();
		}
	}
	private ICannonAimController CannonAimController {
		get {
			return this.gameObject.GetComponent<ICannonAimController>();
		}
	}
	private ICannonTurnController CannonTurnController {
		get {
			return this.gameObject.GetComponent<ICannonTurnController>();
		}
	}
	private ICannonVerticalTurnController CannonVerticalTurnController {
		get {
			return this.gameObject.GetComponent<ICannonVerticalTurnController>();
		}
	}

	// Just delegating
	public bool CannonReady {
		get {
			return this.CannonFireController.CannonReady;
		}
	}

	// Sets fire mode
	public void SetFireMode (FireMode fireMode) {
		this.FireMode = fireMode;
	}

	// Set a constant turn rate for the cannon to move in
	public void SetConstantTurn(float turn) {
		this.UseTargetDirection = false;
		this.UseTargetPosition = false;
		this.ConstantTurn = turn;
	}
	public void SetConstantVerticalTurn(float turn) {
		this.UseTargetPosition = false;
		this.UseTargetDistance = false;
		this.UseTargetVerticalAngle = false;
		this.ConstantVerticalTurn = turn;
	}

	// Set the target direction we should turn towards 
	public void SetTargetDirection(Vector3 direction) {
		this.ConstantTurn = 0;
		this.UseTargetDirection = true;
		this.UseTargetPosition = false;
		direction.y = 0;
		this.TargetDirection = direction.normalized;
		this.IsLocalTargetDirection = false;
	}
	public void SetLocalTargetDirection(Vector3 direction) {
		this.ConstantTurn = 0;
		this.UseTargetDirection = true;
		this.UseTargetPosition = false;
		direction.y = 0;
		this.TargetDirection = direction.normalized;
		this.IsLocalTargetDirection = true;
	}
	/// <summary>
	/// Clears every other mode flag, so position mode steers both axes until another setter is
	/// called.
	/// </summary>
	public void SetTargetPosition(Vector3 position) {
		this.ConstantTurn = 0;
		this.UseTargetDirection = false;
		this.UseTargetVerticalAngle = false;
		this.UseTargetDistance = false;
		this.UseTargetPosition = true;
		this.TargetPosition = position;
		this.TargetDirection = new Vector3 (1, 0, 0);
		this.TargetVerticalAngle = 0;
		this.IsLocalTargetDirection = false;
	}
	public void SetTargetVerticalAngle(float angle) {
		this.ConstantVerticalTurn = 0;
		this.UseTargetVerticalAngle = true;
		this.UseTargetPosition = false;
		this.UseTargetDistance = false;
		this.TargetVerticalAngle = angle;
	}
	public void SetTargetDistance(float distance) {
		this.ConstantVerticalTurn = 0;
		this.UseTargetVerticalAngle = false;
		this.UseTargetPosition = false;
		this.UseTargetDistance = true;
		this.TargetDistance = distance;
		this.TargetVerticalAngle = 0;
	}

	public bool IsTargetVisible(Vector3 position) {
		return CannonAimController.IsTargetVisible (position);
	}
	public bool IsTargetVisible(GameObject target) {
		return CannonAimController.IsTargetVisible (target);
	}

	private void UpdateCannonFire() {
		// Both SingleFire and ContinuoutFire fire when the cannon is ready. SingleFire then drops
		// to HoldFire after one shot.
		bool continuousFire = this.FireMode == FireMode.SingleFire || this.FireMode == FireMode.ContinuoutFire;
		if (continuousFire && this.CannonFireController.CannonReady) {
			this.CannonFireController.CannonFire ();
			if (this.FireMode == FireMode.SingleFire) {
				this.FireMode = FireMode.HoldFire;
			}
		}
	}

	private void UpdateConstantTurn() {
		CannonTurnController.SetCannonTurn (ConstantTurn);
	}

	private void UpdateTargetDirection() {
		Vector3 targetDirection = this.TargetDirection.normalized;
		if (this.IsLocalTargetDirection) {
			targetDirection = this.gameObject.transform.TransformDirection (targetDirection);
		}
		targetDirection.y = 0;
		targetDirection.Normalize ();
		float angle = CannonAimController.GetAngleCorrection (targetDirection);
		angle /= TurnFalloff;
		// For example, a 12° error with falloff 1 clamps to 1, while -0.3° stays -0.3.
		angle = Mathf.Max (-1, Mathf.Min (1, angle));
		this.ConstantTurn = angle;

		UpdateConstantTurn ();
	}

	private void UpdateConstantVerticalTurn() {
		ICannonVerticalTurnController cvtc = CannonVerticalTurnController;
		// Units without a vertical turn controller skip pitch control silently.
		if (cvtc != null) {
			cvtc.SetCannonVerticalTurn (ConstantVerticalTurn);
		}
	}

	private void UpdateTargetVerticalAngle() {
		ICannonFireController cfc = CannonFireController;
		Vector3 barrelDirection = cfc.BarrelDirection;
		// Unsigned elevation, measured the same way as in the artillery aim controller.
		float barrelVerticalAngle = Vector3.Angle (barrelDirection, new Vector3(barrelDirection.x, 0, barrelDirection.z));
		float angleDif = TargetVerticalAngle - barrelVerticalAngle;
		angleDif /= TurnFalloff;
		angleDif = Mathf.Max (-1, Mathf.Min (1, angleDif));
		this.ConstantVerticalTurn = angleDif;

		UpdateConstantVerticalTurn ();
	}

	private void UpdateTargetDistance() {
		ICannonAimController cac = CannonAimController;
		// The slow-down must reach the fire controller before the vertical correction is computed,
		// because the artillery aim controller reads MuzzleSlowDown back from it.
		float muzzleSlowDown = cac.GetMuzzleSlowDown (TargetDistance);
		this.CannonFireController.MuzzleSlowDown = muzzleSlowDown;
		float vertCorrection = cac.GetVerticalAngleCorrection (TargetDistance);
		vertCorrection /= TurnFalloff;
		vertCorrection = Mathf.Max (-1, Mathf.Min (1, vertCorrection));
		this.ConstantVerticalTurn = vertCorrection;

		UpdateConstantVerticalTurn ();
	}

	private void UpdateTargetPosition() {
		// The direction is measured from the turn pivot, while the distance is measured from the
		// barrel tip.
		this.TargetDirection = TargetPosition - CannonTurnController.CannonAnchor;
		this.TargetDirection.y = 0;
		this.TargetDirection.Normalize ();
		this.IsLocalTargetDirection = false;
		UpdateTargetDirection ();

		TargetDistance = Vector3.Distance (TargetPosition, CannonFireController.BarrelPosition);
		UpdateTargetDistance ();
	}
	
	private void UpdateCannonTurn() {
		if (this.UseTargetPosition) {
			UpdateTargetPosition();
		} else {
			if (this.UseTargetDirection) {
				UpdateTargetDirection();
			} else {
				this.UpdateConstantTurn();
			}
			if (UseTargetDistance) {
				UpdateTargetDistance();
			} else if (UseTargetVerticalAngle) {
				UpdateTargetVerticalAngle();
			} else {
				UpdateConstantVerticalTurn();
			}
		}
	}

	private IDeathController DeathController {
		get {
			return this.gameObject.GetComponent<IDeathController>();
		}
	}

	private bool IsDead {
		get {
			return DeathController.IsDead;
		}
	}

	/// <summary>
	/// Firing is checked before turning, so a shot uses the aim from the previous tick.
	/// </summary>
	private void DoUpdate() {
		if (IsDead) {
			return;
		}
		UpdateCannonFire ();
		UpdateCannonTurn();
	}

	private void FixedUpdate() {
		if (UseFixedUpdate) {
			DoUpdate();
		}
	}

	private void Update() {
		if (!UseFixedUpdate) {
			DoUpdate();
		}
	}
}
