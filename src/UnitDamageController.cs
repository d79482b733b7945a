/*
 * Adds damage up to Armour and notifies every IDamageListener on the object. It then kills the
 * unit at full armour and immobilizes it once damage reaches ImmobilizeLevel of Armour.
 */
using UnityEngine;

public class UnitDamageController : MonoBehaviour, IDamageable {

	public float Damage;
	public float Armour = 100.0f;
	public float ImmobilizeLevel = 0.5f;	// Part of armour that is responsible for immobilize

	public IDamageable ParentDamageable { get { return null; } }
	public float ImmobilizeDamage { get { return Armour * ImmobilizeLevel; } }
	
	private IDeathController DeathController { get { return gameObject.GetComponent<IDeathController>(); } }
	private IImmobilizable Immobilizable { get { return gameObject.GetComponent<IImmobilizable>(); } }
	
	public void AddDamage(float amount) {
		Damage = Mathf.Min(Armour, Damage+amount);
		var listeners = gameObject.GetComponents<IDamageListener>();
		foreach(var listener in listeners) {
			listener.OnDamage(amount);
		}
		// The 0.01 tolerance absorbs float rounding. With Armour 100 and level 0.5, damage of
		// 49.995 already immobilizes and 99.995 kills. Die runs first, and UnitDeathController's
		// Immobilize returns early for a dead unit.
		if (Damage >= Armour - 0.01) {
			DeathController.Die();
		}
		if (Damage >= ImmobilizeDamage - 0.01) {
			var immobilizable = Immobilizable;
			if (immobilizable != null) {
				immobilizable.Immobilize();
			}
		}
	}
}
