/*
 * Kills the object when it tips over. Each tick it compares its up axis with world up and calls
 * Die once the angle exceeds MaxAllowedAngle, running in FixedUpdate under super speed and in
 * Update otherwise.
 */
using UnityEngine;

public class DieOnTumble : MonoBehaviour {

	public float MaxAllowedAngle = 45.0f;
	
	private IDeathController DeathController { get { return gameObject.GetComponent<IDeathController>(); } }
	private bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }
	
	private void UpdateTumble() {
		var angle = Vector3.Angle(gameObject.transform.up, Vector3.up);
		if (angle > MaxAllowedAngle) {
			DeathController.Die();
		}
	}
	
	private void FixedUpdate() {
		if (UseFixedUpdate) {
			UpdateTumble();
		}
	}
	
	private void Update() {
		if (!UseFixedUpdate) {
			UpdateTumble();
		}
	}
}
