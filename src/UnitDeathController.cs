/*
 * Tracks the death and immobilization flags of a unit and broadcasts each change once to the
 * listeners on the same object.
 */
using UnityEngine;

public class UnitDeathController : MonoBehaviour, IDeathController, IImmobilizable {

    public bool _IsDead;
	public bool _IsImmobilized;
	
	public bool IsDead { get { return _IsDead; } private set { _IsDead = value; } }
	public bool IsImmobilized { get { return _IsImmobilized; } private set { _IsImmobilized = value; } }
	
	public void Die() {
		// Repeated calls, such as DieOnTumble's every tick, return here, so listeners hear about
		// death once.
		if (IsDead) { return; }
		IsDead = true;
		
		var listeners = gameObject.GetComponents<IDeathListener>();
		foreach(var listener in listeners) {
			listener.OnDeath();
		}
	}
	
	public void Immobilize() {
		// A dead unit is never immobilized, and immobilization happens at most once, so listeners
		// always receive true.
		if (IsDead || IsImmobilized) { return; }
		IsImmobilized = true;
		
		var listeners = gameObject.GetComponents<IImmobilizeListener>();
		foreach(var listener in listeners) {
			listener.OnImmobilized(IsImmobilized);
		}
	}
}
