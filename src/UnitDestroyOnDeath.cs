/*
 * Destroys the whole object Delay seconds after it dies, with no delay by default.
 */
using UnityEngine;

public class UnitDestroyOnDeath : MonoBehaviour, IDeathListener {
		
	public float Delay = 0.0f;
	
	public void OnDeath() {
		Destroy(gameObject, Delay);
	}
}
