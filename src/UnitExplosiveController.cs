/*
 * Explodes at most once: the first Explode call sets IsExploded and passes the blast point to
 * every IExplosionListener on the object, and later calls do nothing. The default point is
 * ExplosionPosition added to the object's world position, with rotation and scale ignored.
 */
using UnityEngine;

public class UnitExplosiveController : MonoBehaviour, IExplosive {

	public Vector3 ExplosionPosition;

	public bool IsExploded {
		get;
		private set;
	}

	/// <summary>
	/// Draws a 1-unit cross at the default blast point while the object is selected in the editor.
	/// </summary>
	void OnDrawGizmosSelected () {
		Vector3 position = DefaultExplosionPosition;
		Gizmos.DrawLine(position - new Vector3(0.5f, 0.0f, 0.0f), position + new Vector3(0.5f, 0.0f, 0.0f));
		Gizmos.DrawLine(position - new Vector3(0.0f, 0.5f, 0.0f), position + new Vector3(0.0f, 0.5f, 0.0f));
		Gizmos.DrawLine(position - new Vector3(0.0f, 0.0f, 0.5f), position + new Vector3(0.0f, 0.0f, 0.5f));
	}

	private Vector3 DefaultExplosionPosition {
		get {
			return ExplosionPosition + gameObject.transform.position;
		}
	}

	public void Explode() {
		Explode(DefaultExplosionPosition);
	}

	public void Explode(Vector3 position){
		if (IsExploded) {
			return;
		}

		// Set before the listeners run, so a listener that calls Explode again returns at once.
		IsExploded = true;

		var components = gameObject.GetComponents<IExplosionListener>();

		foreach (var component in components){
			component.OnExplosion(position);
		}
	}
}
