/*
 * Chains two deformations: each vertex is first moved by the referenced MeshDeformation, and then
 * this object's own wreck offset is computed at the moved position.
 */
using UnityEngine;

public class DependantWreckMeshDeformation : WreckMeshDeformation, IMeshDeformation {
	
	public WreckMeshDeformation MeshDeformation;

	public override Vector3 ComputeDeformation(int index, Vector3 position){
		Vector3 d1 = MeshDeformation.ComputeDeformation(index, position);
		// The base returns its offset relative to position + d1, so d1 itself is not part of the
		// returned delta.
		return base.ComputeDeformation(index, position + d1);
	}

	public override void ComputeDeformations(Vector3[] positions, Vector3[] deltas) {
		for (int i = 0; i < positions.Length; i++) {
			Vector3 d1 = MeshDeformation.ComputeDeformation(i, positions[i]);
			deltas[i] = base.ComputeDeformation(i, positions[i] + d1);
		}
	}
}
