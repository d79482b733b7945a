/*
 * Moves each vertex to a new radius around an axis through TrunkAnchor along TrunkDirection, adds
 * a sine wobble, and returns the change from the original position. TrunkDirection is normalized
 * on each call, so its length does not matter.
 */
using UnityEngine;
using System;

public class BurntTreeMeshDeformation : MonoBehaviour, IMeshDeformation {
	
	public string _DeformationName = Guid.NewGuid().ToString();
	public float _DeformationAmount = 0.0f;

	public float MinTrunkRadius = 0.4f;
	public float DistortionAmount = 0.0f;
	public float ShrinkScale = 0.2f;
	public Vector3 TrunkAnchor = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 TrunkDirection = new Vector3(0.0f, 1.0f, 0.0f);
	public float TrunkShift = 0.0f;
	public float DistortionScale = 1.0f;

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

	public Vector3 ComputeDeformation(int index, Vector3 position){
		var direction = TrunkDirection;
		direction.Normalize();

		var distance = Vector3.Cross(direction, position - TrunkAnchor).magnitude;
		// Foot of the perpendicular from the vertex onto the axis. A vertex on the axis gets a
		// zero dir, so it stays on the axis.
		var trunk = TrunkAnchor + direction * Vector3.Dot(direction, position - TrunkAnchor);
		var dir = (position - trunk).normalized;

		// With ShrinkScale 0.2 and MinTrunkRadius 0.4, distance 1 gives 0.2, which is under the
		// floor, so the radius is 0.4 - 0.06 = 0.34. Distance 3 gives a radius of 0.6.
		if (distance * ShrinkScale < MinTrunkRadius) {
			dir *= MinTrunkRadius - distance * ShrinkScale * 0.3f;
		} else {
			dir *= distance * ShrinkScale;
		}

		dir += trunk;

		// DistortionScale 0 divides to infinity and gives NaN, so it defaults to 1.
		dir.x += Mathf.Sin((dir.y + dir.z) * Mathf.PI / DistortionScale) * DistortionAmount;
		// Each axis reads components already shifted above, so reordering these lines changes the
		// shape.
		dir.y += Mathf.Sin((dir.x + dir.z) * Mathf.PI / DistortionScale) * DistortionAmount;
		dir.z += Mathf.Sin((dir.x + dir.y) * Mathf.PI / DistortionScale) * DistortionAmount;

		return dir - position;
	}

	public void ComputeDeformations(Vector3[] positions, Vector3[] deltas){
		for (int i = 0; i < positions.Length; i++) {
			deltas[i] = ComputeDeformation(i, positions[i]);
		}
	}
}
