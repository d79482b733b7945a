/*
 * Forwards every trigger entry to the UnitCollisionController on its parent, which checks the
 * layer.
 */
using UnityEngine;

public class UnitCollisionSubcolliderController : MonoBehaviour {

	void OnTriggerEnter(Collider other){
		var collisionController = transform.parent.gameObject.GetComponent<UnitCollisionController>();
		collisionController.OnSubcollider(other);
	}
}
