/*
 * Gathers unit collisions from three sources and forwards each one to every IUnitCollisionListener
 * on this object. The sources are wheel hits, physical collisions with objects on the Unit layer,
 * and an optional trigger child. The child is spawned in Start from SubcolliderPrefab and reports
 * back through OnSubcollider.
 */
using UnityEngine;

public class UnitCollisionController : MonoBehaviour, IWheelCollisionListener {

	public bool UseSubcollider;
	public GameObject SubcolliderPrefab;

	/// <summary>
	/// Wheel hits pass no layer check, and the wheel's owner is reported as the other object.
	/// </summary>
	void IWheelCollisionListener.OnWheelCollision(WheelHit hit, GameObject wheelOwner){
		UnitCollision(wheelOwner);
	}

	private void UnitCollision(GameObject other){
		// Listeners are looked up on every call, so components added later are included.
		var listeners = gameObject.GetComponents<IUnitCollisionListener>();
		foreach (var listener in listeners){
			listener.OnUnitCollision(other);
		}
	}

	void OnCollisionEnter(Collision collision){
		if (collision.collider.gameObject.layer == LayerMask.NameToLayer("Unit")){
			UnitCollision(collision.collider.gameObject);
		}
	}

	public void OnSubcollider(Collider other){
		if (other.gameObject.layer == LayerMask.NameToLayer("Unit")){
			UnitCollision(other.gameObject);
		}
	}

	private void CreateSubcollider(){
		// Spawned under this transform with zero local offset and unit scale. The added controller
		// finds this component through its parent.
		var subcollider = (GameObject) Instantiate(SubcolliderPrefab, gameObject.transform);
		subcollider.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		subcollider.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		subcollider.AddComponent<UnitCollisionSubcolliderController>();
	}

	private void StartSubcollider(){
		if (UseSubcollider){
			CreateSubcollider();
		}
	}

	void Start(){
		StartSubcollider();
	}
}
