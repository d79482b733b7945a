/*
 * On explosion, gives an impulse explosion force, with upward modifier 1, to every rigidbody that
 * has a collider within Radius of the blast point.
 */
using UnityEngine;

public class ExplosionForceOnExplosion : MonoBehaviour, IExplosionListener {

	public float Radius = 5.0F;
	public float Force = 10000.0F;

	void IExplosionListener.OnExplosion(Vector3 position){
		AddExplosionForce(position);
	}

	private void AddExplosionForce(Vector3 position){

	    var colliders = Physics.OverlapSphere(position, Radius);
	    foreach (var hit in colliders) { 

	        // Colliders on this object itself are skipped. A body with several colliders in range
	        // is pushed once per collider.
	        if (hit.gameObject == gameObject) {
	        	continue;
	        }

	        var rb = hit.attachedRigidbody;
	        if (rb) {
	        	rb.AddExplosionForce(Force, position, Radius, 1.0F, ForceMode.Impulse);
	        }
	    }
	}
}
