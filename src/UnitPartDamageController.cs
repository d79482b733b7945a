/*
 * Forwards damage taken by a unit part to the IDamageable on its Parent object, so hits on the
 * part count against the parent.
 */
using UnityEngine;

public class UnitPartDamageController : MonoBehaviour, IDamageable {

	public GameObject Parent;
	
	public IDamageable ParentDamageable {
		get {
			return Parent.GetComponent<IDamageable>();
		}
	}
		
	public void AddDamage(float amount) {
		ParentDamageable.AddDamage(amount);
	}
}
