/*
 * Receives an immobilized true or false value.
 */
using UnityEngine;

public interface IImmobilizeListener {
    void OnImmobilized(bool value);
}
