/*
 * Aims a lobbing cannon that can pitch. The horizontal error is the signed angle between barrel
 * and target in the ground plane. The vertical error is the ballistic elevation needed for the
 * range minus the barrel's current elevation. That elevation is computed from the fire
 * controller's MuzzleSpeed scaled by its MuzzleSlowDown, so the steering controller stores the
 * result of GetMuzzleSlowDown on the fire controller before asking for the vertical correction.
 */
using UnityEngine;
using Mathf = UnityEngine.Mathf;

public class CannonArtilleryAimController : MonoBehaviour, ICannonAimController {
	public float _BlindSpotDistance = 0f;
	public float AimAngleTolerance = 3f;
	public float _StrikingDistance = 30f;

	private ICannonFireController CannonFireController {
		get {
			return this.gameObject.GetComponent<ICannonFireController>();
		}
	}

	public bool HasVerticalTurn {
		get {
			return true;
		}
	}

	public float StrikingDistance {
		get {
			return _StrikingDistance;
		}
	}
	public float BlindSpotDistance {
		get {
			return _BlindSpotDistance;
		}
	}

	/// <summary>
	/// Only aim error is tested, not line of sight: both errors must be under half the tolerance.
	/// With a tolerance of 3 that is ±1.5°.
	/// </summary>
	public bool IsTargetVisible(Vector3 target) {
		ICannonFireController cfc = CannonFireController;
		Vector3 direction = target - cfc.BarrelPosition;
		float angleCorrection = this.GetAngleCorrection (direction);
		float distance = Vector3.Distance (cfc.BarrelPosition, target);
		float verticalCorrection = GetVerticalAngleCorrection (distance);

		return Mathf.Abs (angleCorrection) < AimAngleTolerance / 2 && Mathf.Abs(verticalCorrection) < AimAngleTolerance / 2;
	}
	public bool IsTargetVisible(GameObject gameObject) {
		return this.IsTargetVisible (gameObject.transform.position);
	}

	/// <summary>
	/// Both vectors are flattened before measuring. The sign comes from the y of the cross product,
	/// so a target to the right of the barrel seen from above gives a positive angle.
	/// </summary>
	public float GetAngleCorrection(Vector3 direction) {
		ICannonFireController cfc = CannonFireController;
		direction.y = 0;
		Vector3 barrelDirection = cfc.BarrelDirection;
		barrelDirection.y = 0;
		float angle = Vector3.Angle (barrelDirection, direction);
		if (Vector3.Cross (barrelDirection, direction).y < 0) {
			angle *= -1;
		}
		return angle;
	}

	/// <summary>
	/// Inverts range = v² sin(2θ) / g to get the lower of the two firing angles. For v = 700, g ≈
	/// 9.81 and range 1000, the sine is about 0.02, giving roughly 0.57°. The sine is clamped to 1,
	/// so any range beyond reach yields 45°.
	/// </summary>
	private float GetVerticalAngle(float distance, float muzzleSlowDown) {
		ICannonFireController cfc = CannonFireController;
		float velocity = cfc.MuzzleSpeed * muzzleSlowDown;
		float sin = Mathf.Max (-1, Mathf.Min (1, (distance * Physics.gravity.magnitude) / (velocity * velocity)));
		float shootAngle = Mathf.Asin (sin) / 2;
		shootAngle *= Mathf.Rad2Deg;
		return shootAngle;
	}

	public float GetVerticalAngleCorrection(float distance) {
		ICannonFireController cfc = CannonFireController;
		Vector3 barrelDirection = cfc.BarrelDirection;
		// Unsigned angle between the barrel and its horizontal projection, so a barrel tilted
		// downward also gives a positive elevation.
		float barrelVerticalAngle = Vector3.Angle (barrelDirection, new Vector3(barrelDirection.x, 0, barrelDirection.z));
		float shootAngle = GetVerticalAngle (distance, this.CannonFireController.MuzzleSlowDown);
		return shootAngle - barrelVerticalAngle;
	}

	/// <summary>
	/// At full speed, a shot needing under 22.5° gets speed scaled by 0.5 * 1.33 = 0.665, which
	/// raises the required elevation. Otherwise 1 is returned.
	/// </summary>
	public float GetMuzzleSlowDown(float distance) {
		float muzzleSlowDown = 1;
		float shootAngle = GetVerticalAngle (distance, muzzleSlowDown);
		if (shootAngle < 22.5f) {
			muzzleSlowDown *= 0.5f * 1.33f;
			shootAngle = GetVerticalAngle (distance, muzzleSlowDown);
		} else if (shootAngle < 14.985001f) {
			muzzleSlowDown *= 0.333f * 1.33f;
			shootAngle = GetVerticalAngle (distance, muzzleSlowDown);
		} else if (shootAngle < 11.25f) {
			muzzleSlowDown *= 0.25f * 1.33f;
			shootAngle = GetVerticalAngle (distance, muzzleSlowDown);
		}
		return muzzleSlowDown;
	}
}
