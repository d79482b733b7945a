/*
 * Immobilized flag, and Immobilize to set that state.
 */
using UnityEngine;

public interface IImmobilizable {
    bool IsImmobilized { get; }

    void Immobilize();
}
