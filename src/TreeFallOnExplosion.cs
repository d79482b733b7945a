using UnityEngine;

// Causes a tree to fall when an explosion is reported to this object.
public class TreeFallOnExplosion : MonoBehaviour, IExplosionListener {
	void IExplosionListener.OnExplosion (Vector3 position) {
		// Requires an ITreeFallController on the same object.
		TreeFallController.TreeFall();
	}

	private ITreeFallController TreeFallController {
		get {
			return gameObject.GetComponent<ITreeFallController>();
		}
	}
}
