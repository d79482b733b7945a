/*
 * Spawns SmokePrefab at SmokeAnchor when the object becomes immobilized, parented to the object
 * when Child is set, and destroys that instance DestroyDelay seconds after death.
 */
using UnityEngine;

public class InstantiateOnImmobilize : MonoBehaviour, IDeathListener, IImmobilizeListener {
	public GameObject SmokePrefab;
	public GameObject SmokeInstance;
	public Vector3 SmokeAnchor;
	public bool Child = true;
	public float DestroyDelay = 0.5f;
	void IImmobilizeListener.OnImmobilized (bool value) {
		// Skips spawning while an instance still exists, so a repeated immobilize event adds no
		// second smoke.
		if (value && !SmokeInstance) {
			Vector3 worldPos = gameObject.transform.TransformPoint(SmokeAnchor);
			SmokeInstance = (GameObject)Instantiate(SmokePrefab, 
					worldPos,
					Quaternion.identity);
			if (Child) {
				SmokeInstance.transform.parent = gameObject.transform;
			}
		}
	}

	void IDeathListener.OnDeath () {
		if (SmokeInstance) {
			Destroy(SmokeInstance, DestroyDelay);
		}
	}
	
	/// <summary>
	/// Editor helper that marks the anchor point while the object is selected.
	/// </summary>
	private void OnDrawGizmosSelected()
    {
		Vector3 worldPos = gameObject.transform.TransformPoint(SmokeAnchor);
		DebugExtension.DrawPoint(worldPos, 1.0f);
	}
}
