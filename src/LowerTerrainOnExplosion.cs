/*
 * On explosion, passes the terrain's TerrainController a height function that digs a cosine-shaped
 * dip of depth Amount within Radius of the blast. When _TerrainObject is unset, the active terrain
 * is used.
 */
using UnityEngine;

public class LowerTerrainOnExplosion : MonoBehaviour, IExplosionListener {

	public GameObject _TerrainObject;
	public float Radius;
	public float Amount;

	void IExplosionListener.OnExplosion(Vector3 position){
		TerrainController.SetHeightMap(position, Radius, new TerrainController.DistanceFunc(AmountFunc));
	}

	private GameObject TerrainObject {
		get {
			if (_TerrainObject == null) {
				return Terrain.activeTerrain.gameObject;
			}
			return _TerrainObject;
		}
	}

	private TerrainController TerrainController {
		get {
			return TerrainObject.GetComponent<TerrainController>();
		}
	}

	private float AmountFunc(float dist, float height){
		// With Radius 4 and Amount 1, distance 0 is lowered by 1 and distance 2 by cos(pi/4),
		// about 0.71. Points at 3.99 or farther keep their height.
		if (dist >= Radius - 0.01f) {
			return height;
		}

		return height - Amount * Mathf.Cos(dist / (Radius) * Mathf.PI / 2.0f);
	}
}
