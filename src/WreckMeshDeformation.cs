/*
 * Computes a fixed crushing offset for each vertex. Local z is scaled by DeformationScale, lowered
 * by DeformationDrop and floored at 0, and then a sine wobble of DistortionAmount is added.
 * DeformationAmount is the stored field, 1 by default.
 */
using UnityEngine;
using System.Linq;
using System;

public class WreckMeshDeformation : MonoBehaviour, IMeshDeformation {
	
	public string _DeformationName = Guid.NewGuid().ToString();
	public float _DeformationAmount = 1.0f;

	public float DeformationScale = 0.75f;
	public float DeformationDrop = 0.3f;
	public float DistortionAmount = 0.2f;

	public string DeformationName {
		get {
			return _DeformationName;
		}
	}

	public float DeformationAmount {
		get {
			return _DeformationAmount;
		}
	}

	private MeshDeformer MeshDeformer {
		get {
			return gameObject.GetComponent<MeshDeformer>();
		}
	}

	public virtual Vector3 ComputeDeformation(int index, Vector3 position){
		var deformed = position;
		// With the defaults, z 1 becomes 0.75 - 0.3 = 0.45, and any z up to 0.4 becomes 0.
		deformed.z = Mathf.Max(0, deformed.z * DeformationScale - DeformationDrop);
		// The wobble has a fixed period of 2 units, and each axis reads components already shifted
		// above.
		deformed.x += Mathf.Sin((deformed.y + deformed.z) * Mathf.PI) * DistortionAmount;
		deformed.y += Mathf.Sin((deformed.x + deformed.z) * Mathf.PI) * DistortionAmount;
		deformed.z += Mathf.Sin((deformed.x + deformed.y) * Mathf.PI) * DistortionAmount;

		return deformed - position;
	}

	/// <summary>
	/// DependantWreckMeshDeformation overrides both virtual methods to chain another deformation
	/// before this one.
	/// </summary>
	public virtual void ComputeDeformations(Vector3[] positions, Vector3[] deltas){
		for (int i = 0; i < positions.Length; i++) {
			deltas[i] = ComputeDeformation(i, positions[i]);
		}
	}
}
