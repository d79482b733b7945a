/*
 * Three fire modes, chosen through ICannonSteeringController.SetFireMode.
 */
using UnityEngine;

public enum FireMode {
    HoldFire,
    SingleFire,
    ContinuoutFire,
}
