/*
 * Cannon anchor and direction readouts, plus a turn setter.
 */
using UnityEngine;

public interface ICannonTurnController {
    Vector3 CannonAnchor { get; }
    Vector3 CannonDirection { get; }

    void SetCannonTurn(float turn);
}
