/*
 * Named deformation with an amount, computing a Vector3 per indexed position or filling deltas
 * from positions.
 */
using UnityEngine;

public interface IMeshDeformation {
    string DeformationName { get; }
    float DeformationAmount { get; }

    
    Vector3 ComputeDeformation(int index, Vector3 position);
    void ComputeDeformations(Vector3[] positions, Vector3[] deltas);
}
