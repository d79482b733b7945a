/*
 * Makes a land mine explode on any damage. AddDamage ignores the amount and calls Explode on the
 * object's IExplosive; the mine reports no parent damageable.
 */
using UnityEngine;

public class LandMineDamageController : MonoBehaviour, IDamageable {
		
	private IExplosive Explosive { get { return gameObject.GetComponent<IExplosive>(); } }
	
	public IDamageable ParentDamageable { get { return null; } }
	
	public void AddDamage(float amount) {
		Explosive.Explode();
	}
}
