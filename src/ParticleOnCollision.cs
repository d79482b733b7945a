/*
 * Keeps one particle effect for each root object on the chosen layers that is inside this trigger.
 * Each frame, the effect is placed at the point of that object's bounds closest to this object.
 * Entering starts the effect. Leaving, or the object being destroyed or deactivated, stops it and
 * destroys it after the system's duration.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ParticleOnCollision : MonoBehaviour {

	public LayerMask Layers;
	public GameObject ParticlePrefab;

	/// <summary>
	/// Tracked object to its spawned effect. Objects without a Rigidbody are never added.
	/// </summary>
	private Dictionary<GameObject, GameObject> ParticleSystems;

	private void ParticleStart(GameObject other){
		if (!ParticleSystems.ContainsKey(other)) {
			var otherRigidBody = other.GetComponent<Rigidbody>();
			if (otherRigidBody != null) {
				// The point on the other body's bounds nearest this object's position, so the
				// effect sits on the near side of that body.
				var position = otherRigidBody.ClosestPointOnBounds(gameObject.transform.position);
				var instance = (GameObject) Instantiate(ParticlePrefab, position, ParticlePrefab.transform.rotation);
				ParticleSystems[other] = instance;
			}
		}
	}

	private void ParticleShift(GameObject other){
		// An object destroyed or deactivated inside the trigger sends no exit, so its effect ends here.
		if (other == null || !other.activeInHierarchy) {
			ParticleEnd(other);
			return;
		}
		if (ParticleSystems.ContainsKey(other.gameObject)) {
			var instance = ParticleSystems[other.gameObject];
			var otherRigidBody = other.GetComponent<Rigidbody>();
			var position = otherRigidBody.ClosestPointOnBounds(gameObject.transform.position);
			instance.transform.position = position;
		}
	}

	private void ParticleEnd(GameObject other){
		if (ParticleSystems.ContainsKey(other)) {
			var instance = ParticleSystems[other];
			var particleSystem = instance.GetComponent<ParticleSystem>();
			ParticleSystems.Remove(other);
			particleSystem.Stop();
			// Stop lets live particles play out, and the delayed Destroy removes the instance
			// after the system's duration.
			Destroy(instance, particleSystem.duration);
		}
	}

	void OnTriggerEnter(Collider other){
		var otherObject = other.gameObject;
		// Bit N of Layers must be set for layer N. Child objects are ignored, so only root objects
		// are tracked.
		if ((Layers & (1 << otherObject.layer)) == 0 || otherObject.transform.parent != null) {
			return;
		}

		ParticleStart(otherObject);
	}

	void OnTriggerExit(Collider other){
		var otherObject = other.gameObject;
		if ((Layers & (1 << otherObject.layer)) == 0 || otherObject.transform.parent != null) {
			return;
		}

		ParticleEnd(otherObject);
	}

	void Awake(){
		ParticleSystems = new Dictionary<GameObject, GameObject>();
	}

	void UpdateParticles(){
		// Iterates a copy because ParticleShift can remove entries through ParticleEnd.
		foreach (var particleSystem in ParticleSystems.ToArray()){
			ParticleShift(particleSystem.Key);
		}
	}

	void Update(){
		UpdateParticles();
	}
}
