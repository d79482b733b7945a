/*
 * Triggers this object's IExplosive whenever a unit collision is reported, whatever the other
 * object is.
 */
using UnityEngine;

public class ExplodeOnUnitCollision : MonoBehaviour, IUnitCollisionListener {

	void IUnitCollisionListener.OnUnitCollision(GameObject other){
		Explosive.Explode();
	}

	private IExplosive Explosive {
		get {
			return gameObject.GetComponent<IExplosive>();
		}
	}
}
