/*
 * Exploded flag, with Explode overloads with and without position.
 */
using UnityEngine;

public interface IExplosive {
    bool IsExploded { get; }

    void Explode();
    void Explode(Vector3 position);
}
