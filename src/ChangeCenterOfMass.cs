/*
 * Once, in Start, logs the Rigidbody's center of mass and then shifts it by Correction.
 */
using UnityEngine;

public class ChangeCenterOfMass : MonoBehaviour {
	public Vector3 Correction = new Vector3(0.0f, 0.0f, 0.0f);

	void Start(){
		var rigidBody = gameObject.GetComponent<Rigidbody>();
        Debug.Log(rigidBody.centerOfMass);
        rigidBody.centerOfMass += Correction;
	}
}
