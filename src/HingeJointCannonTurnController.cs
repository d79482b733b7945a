/*
 * Turns a cannon by driving its HingeJoint motor at MaxSpinSpeed times a turn rate clamped to [-1,
 * 1]. Death stops the motor, and later turn requests are ignored. Immobilisation limits the hinge
 * to a window around its current angle unless TurnOnImmobilize is set.
 */
using UnityEngine;

public class HingeJointCannonTurnController : MonoBehaviour, ICannonTurnController, IDeathListener, IImmobilizeListener {
	public GameObject Cannon;
	public float MaxSpinSpeed = 10;

	public float CannonTurn;
	/// <summary>
	/// The hinge anchor converted to world space. The steering controller measures target
	/// directions from this point.
	/// </summary>
	public Vector3 CannonAnchor {
		get {
			HingeJoint hinge = Cannon.GetComponent<HingeJoint> ();
			return Cannon.transform.TransformPoint(hinge.anchor);
		}
	}

	private ICannonFireController CannonFireController {
		get {
			return this.gameObject.GetComponent<ICannonFireController>();
		}
	}
	private IDeathController DeathController {
		get {
			return this.gameObject.GetComponent<IDeathController>();
		}
	}
	private IImmobilizable Immobilizable {
		get {
			return this.gameObject.GetComponent<IImmobilizable>();
		}
	}

	public void SetCannonTurn(float turn) {
		if (this.IsDead) {
			return;
		}
		// For example, a request of 2.5 clamps to 1, giving a target velocity of 10 with the
		// default MaxSpinSpeed.
		this.CannonTurn = Mathf.Max (-1, Mathf.Min (1, turn));
		this.OnTurnUpdate ();
	}

	/// <summary>
	/// Cannon forward, flattened to the ground plane and normalised.
	/// </summary>
	public Vector3 CannonDirection {
		get {
			Vector3 direction = Cannon.transform.forward;
			direction.y = 0;
			direction.Normalize ();
			return direction;
		}
	}

	/// <summary>
	/// Calls OnTurnUpdate directly, because SetCannonTurn would return early for a dead unit.
	/// </summary>
	public void OnDeath() {
		this.CannonTurn = 0;
		OnTurnUpdate ();
	}

	public bool TurnOnImmobilize = false;
	public float ImmobilizeLimit = 30.0f;
	public float ImmobilizeAngle = 0;

	/// <summary>
	/// With ImmobilizeLimit 30 at a hinge angle of 40, the limits become 25 to 55. A false value
	/// changes nothing, so existing limits stay in place.
	/// </summary>
	public void OnImmobilized (bool value) {
		if (value) {
			if (!TurnOnImmobilize) {
				HingeJoint hinge = Cannon.GetComponent<HingeJoint> ();
				this.ImmobilizeAngle = hinge.angle;
				JointLimits limits = hinge.limits;
				limits.min = hinge.angle - this.ImmobilizeLimit/2;
				limits.max = hinge.angle + this.ImmobilizeLimit/2;
				hinge.limits = limits;
				hinge.useLimits = true;
			}
		}
	}

	private bool IsDead {
		get {
			return DeathController.IsDead;
		}
	}

	private void OnTurnUpdate() {
		HingeJoint hinge = Cannon.GetComponent<HingeJoint> ();
		// JointMotor is a struct, so the copy must be assigned back to the hinge for the new
		// velocity to take effect.
		JointMotor motor = hinge.motor;
		motor.targetVelocity = MaxSpinSpeed * CannonTurn;
		hinge.motor = motor;
		hinge.useMotor = true;
	}
}
