/*
 * Spawns ExplosionPrefab at the blast point with no rotation. When Child is set, the instance is
 * parented to this object so it moves with it.
 */
using UnityEngine;

public class InstantiateOnExplosion : MonoBehaviour, IExplosionListener {

	public bool Child = false;
	public GameObject ExplosionPrefab;

	void IExplosionListener.OnExplosion(Vector3 position){
		var instance = (GameObject) Instantiate(ExplosionPrefab, position, Quaternion.identity);
		if (Child){
			instance.transform.parent = gameObject.transform;
		}
	}
}
