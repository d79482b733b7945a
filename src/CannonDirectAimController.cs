/*
 * Aims a flat-firing cannon that cannot pitch: the vertical correction is always 0 and the muzzle
 * slow-down is always 1. Range and horizontal angle decide whether a position is visible. For a
 * GameObject, a sphere cast along the barrel checks what the shot would hit first.
 */
using UnityEngine;

public class CannonDirectAimController : MonoBehaviour, ICannonAimController {
	public float _BlindSpotDistance = 0f;
	public float AimAngleTolerance = 3f;
	public float _StrikingDistance = 30f;
	public float StrikingFalloff = 1.2f;

	private ICannonFireController CannonFireController {
		get {
			return this.gameObject.GetComponent<ICannonFireController>();
		}
	}

	public bool HasVerticalTurn {
		get {
			return false;
		}
	}

	public float StrikingDistance {
		get {
			return _StrikingDistance;
		}
	}
	/// <summary>
	/// For example, 30 * max(1, 1.2) = 36. A falloff below 1 is clamped, so this is never less than
	/// StrikingDistance.
	/// </summary>
	public float OuterStrikingDistance {
		get {
			return StrikingDistance * Mathf.Max (1.0f, StrikingFalloff);
		}
	}
	public float BlindSpotDistance {
		get {
			return _BlindSpotDistance;
		}
	}

	/// <summary>
	/// Requires the target to be closer than OuterStrikingDistance and within the full
	/// AimAngleTolerance horizontally, with no occlusion check.
	/// </summary>
	public bool IsTargetVisible(Vector3 position) {
		ICannonFireController cfc = CannonFireController;
		Vector3 direction = position - cfc.BarrelPosition;
		float angle = Vector3.Angle (new Vector3 (direction.x, 0, direction.z), new Vector3(cfc.BarrelDirection.x, 0, cfc.BarrelDirection.z));
		return direction.magnitude < OuterStrikingDistance && angle < AimAngleTolerance;
	}
	/// <summary>
	/// Casts a sphere of radius 0.5 from half a unit ahead of the barrel, level with it, up to
	/// OuterStrikingDistance against the "Unit" layer, ignoring triggers. The result is true when
	/// the first unit hit is the target itself, or is a living unit whose team assignment reports
	/// it as allied with the target.
	/// </summary>
	public bool IsTargetVisible(GameObject target) {
		ICannonFireController cfc = CannonFireController;
		Vector3 direction = cfc.BarrelDirection;
		direction.y = 0;
		direction.Normalize ();
		Ray ray = new Ray (cfc.BarrelPosition + direction * 0.5f, direction);
		RaycastHit targetHit;
		int mask = LayerMask.GetMask (new string[]{ "Unit" });
		bool anyTarget = Physics.SphereCast (ray, 0.5f, out targetHit, OuterStrikingDistance, mask, QueryTriggerInteraction.Ignore);
		if (!anyTarget) {
			return false;
		}
		// The hit collider's root is compared, so a hit on any child collider counts as the whole
		// unit.
		Transform unitTransform = targetHit.collider.gameObject.transform.root;

		// Additional conditions to check if we should return false
		IDeathController dc = unitTransform.GetComponent<IDeathController> ();
		ITeamAssignment ta = unitTransform.GetComponent<ITeamAssignment> ();
		return unitTransform == target.transform || (((dc == null || !dc.IsDead) && ta != null && ta.IsAlly (target)));
	}

	/// <summary>
	/// Same signed horizontal angle as the artillery controller: positive when the target is to the
	/// right seen from above.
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

	public float GetVerticalAngleCorrection(float distance) {
		return 0;
	}

	public float GetMuzzleSlowDown(float distance) {
		return 1;
	}
}
