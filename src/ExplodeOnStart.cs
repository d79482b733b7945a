/*
 * Triggers the IExplosive component on this object once, in Start.
 */
using UnityEngine;

public class ExplodeOnStart : MonoBehaviour {

	private IExplosive Explosive {
		get {
			return gameObject.GetComponent<IExplosive>();
		}
	}

	void Start(){
		Explosive.Explode();
	}
}
