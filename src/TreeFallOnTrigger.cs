/*
 * Calls TreeFall when a trigger or collision involves a collider whose layer bit is set in Layers.
 * With UseRoot, the controller is looked up on the root object.
 */
using UnityEngine;

// Causes a tree to fall when a special game object enters its trigger.
public class TreeFallOnTrigger : MonoBehaviour {
	public LayerMask Layers;
	
	public bool UseRoot = true;

	private ITreeFallController TreeFallController {
		get {
			var go = gameObject;

			if (UseRoot) {
				go = this.transform.root.gameObject;
			}
		
			return go.GetComponent<ITreeFallController>();
		}
	}

	private void OnTriggerEnter(Collider other) {
		if ((1 << other.gameObject.layer & Layers.value) != 0) {
			TreeFallController.TreeFall();
		}
	}

	private void OnCollisionEnter(Collision collision) {
		if ((1 << collision.collider.gameObject.layer & Layers.value) != 0) {
			TreeFallController.TreeFall();
		}
	}
}
