/*
 * Calls DoChangeLayer once, the first time the object's up axis tilts more than MinAngle degrees
 * from world up. The check runs in FixedUpdate while GameSpeedManager reports SuperSpeed and in
 * Update otherwise.
 */
using UnityEngine;

public class ChangeLayerOnTilt : ChangeLayerBase {
	public bool AlreadyChanged = false;
	public float MinAngle = 70.0f;

	private bool UseFixedUpdate {
		get {
			return GameSpeedManager.Instance.SuperSpeed;
		}
	}

	private void UpdateChangeLayer(){
		var angle = Vector3.Angle(Vector3.up, gameObject.transform.up);

		if (angle > MinAngle && !AlreadyChanged) {
			AlreadyChanged = true;
			DoChangeLayer();
		}
	}

	void FixedUpdate() {
		if (UseFixedUpdate) {
			UpdateChangeLayer();
		}
	}

	void Update () {
		if (!UseFixedUpdate) {
			UpdateChangeLayer();
		}
	}
}
