/*
 * Squashes a mesh toward a plane through the world origin whose normal is world down, expressed in
 * the object's local space, after first applying a sine wobble. DeformationAmount grows with tilt
 * as (angle from world up / 90) squared. ComputeDeformationsRequired refreshes the plane from the
 * current transform and reports whether the plane or any setting has moved past a tolerance since
 * the last ComputeDeformations, which records them.
 */
using UnityEngine;
using System;

public class TreeTimberMeshDeformation : MonoBehaviour, IMeshDeformation {

	public string _DeformationName = Guid.NewGuid().ToString();

	public float MinDeformationScale = 0.2f;
	public float MaxDeformationScale = 0.8f;
	public float DeformationFalloff = 2.0f;

	/// <summary>
	/// Plane origin and normal in local space. Only ComputeDeformationsRequired updates them.
	/// </summary>
	private Vector3 DeformationCenter = new Vector3(0.0f, 0.0f, 0.0f);
	private Vector3 DeformationDirection = new Vector3(1.0f, 0.0f, 0.0f);

	public float DistortionScale = 1.0f;
	public float DistortionAmount = 0.2f;

	protected float LastMinDeformationScale;
	protected float LastMaxDeformationScale;
	protected float LastDeformationFalloff;
	protected Vector3 LastDeformationCenter;
	protected Vector3 LastDeformationDirection;

	protected float LastDistortionScale;
	protected float LastDistortionAmount;

	public string DeformationName {
		get {
			return _DeformationName;
		}
	}

	public float DeformationAmount {
		get {
			// 45 degrees gives 0.5 squared, 0.25. Lying flat at 90 degrees gives 1, and upside
			// down at 180 gives 4, which MeshDeformer clamps to a weight of 100.
			var dif = Vector3.Angle(Vector3.up, gameObject.transform.up) / 90.0f;
			return dif * dif;
		}
	}

	private MeshDeformer MeshDeformer {
		get {
			return gameObject.GetComponent<MeshDeformer>();
		}
	}

	public bool ComputeDeformationsRequired {
		get {
			// Below 0.01, that is tilts under 9 degrees ((9/90)^2 = 0.01), this returns false
			// without refreshing the plane.
			if (DeformationAmount < 0.01f) {
				return false;
			}

			// World down and the world origin converted to local space, so the plane stays fixed
			// in the world as the object tilts.
			DeformationDirection = transform.InverseTransformDirection(-Vector3.up);
			DeformationCenter = transform.InverseTransformPoint(new Vector3(0.0f, 0.0f, 0.0f));

			return (
				Mathf.Abs(MinDeformationScale - LastMinDeformationScale) > 0.001f ||
				Mathf.Abs(MaxDeformationScale - LastMaxDeformationScale) > 0.001f ||
				Mathf.Abs(DeformationFalloff - LastDeformationFalloff) > 0.001f ||
				(DeformationCenter - LastDeformationCenter).magnitude > 0.05f ||
				(DeformationDirection - LastDeformationDirection).magnitude > 0.05f ||
				Mathf.Abs(DistortionAmount - LastDistortionAmount) > 0.001f ||
				Mathf.Abs(DistortionScale - LastDistortionScale) > 0.001f
			);
		}
	}

	public virtual Vector3 ComputeDeformation(int index, Vector3 position){
		var distorted = position;
		// Here DistortionScale multiplies the phase. Each axis reads components already shifted
		// above.
		distorted.x += Mathf.Sin((distorted.y + distorted.z) * Mathf.PI * DistortionScale) * DistortionAmount;
		distorted.y += Mathf.Sin((distorted.x + distorted.z) * Mathf.PI * DistortionScale) * DistortionAmount;
		distorted.z += Mathf.Sin((distorted.x + distorted.y) * Mathf.PI * DistortionScale) * DistortionAmount;

		// Removes the component along DeformationDirection, which projects the point onto the
		// plane through DeformationCenter.
		var projectedPosition = distorted - Vector3.Project(distorted - DeformationCenter, DeformationDirection);
		var dist = Vector3.Distance(distorted, projectedPosition);
		// Signed distance: positive on the side DeformationDirection points to, that is below the
		// plane.
		if (Vector3.Dot(distorted - DeformationCenter, DeformationDirection) < 0) {
			dist *= -1;
		}
		
		float scale;
		// With Min 0.2, Max 0.8 and Falloff 2, points below the plane get 0.8. A point 1 unit
		// above gets 1 - 0.5 = 0.5, and points 1.8 or more above get 0.2.
		if (dist >= 0) {
			scale = MaxDeformationScale;
		} else {
			scale = Mathf.Max(MinDeformationScale, Mathf.Min(MaxDeformationScale, 1 - Mathf.Abs(dist) / DeformationFalloff));
		}

		// Blends toward the plane: a scale of 0.8 moves the point 80% of the way.
		var result = (1 - scale) * distorted + scale * projectedPosition;

		return result - position;
	}

	public virtual void ComputeDeformations(Vector3[] positions, Vector3[] deltas){
		// Records the settings that the deltas are built from, so ComputeDeformationsRequired
		// compares against them.
		LastMinDeformationScale = MinDeformationScale;
		LastMaxDeformationScale = MaxDeformationScale;
		LastDeformationFalloff = DeformationFalloff;
		LastDeformationDirection = DeformationDirection;
		LastDeformationCenter = DeformationCenter;
		LastDistortionAmount = DistortionAmount;
		LastDistortionScale = DistortionScale;

		for (int i = 0; i < positions.Length; i++) {
			deltas[i] = ComputeDeformation(i, positions[i]);
		}
	}
}
