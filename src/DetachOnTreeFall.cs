/*
 * When a tree fall is reported, makes this object's Rigidbody non-kinematic so physics moves it.
 */
using UnityEngine;

public class DetachOnTreeFall : MonoBehaviour, ITreeFallListener {

	void ITreeFallListener.OnTreeFall(){
		var rigidBody = gameObject.GetComponent<Rigidbody>();
		rigidBody.isKinematic = false;
	}
}
