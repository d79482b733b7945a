/*
 * Records the world rotation at Start and reapplies it in LateUpdate, after the frame's Update
 * calls, so parent turns do not rotate this object.
 */
using UnityEngine;

public class KeepRotation : MonoBehaviour {

	private Quaternion StartRotation;

	void Start(){
		StartRotation = gameObject.transform.rotation;
	}

	void LateUpdate () {
		gameObject.transform.rotation = StartRotation;
	}
}
