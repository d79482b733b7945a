/*
 * Supplies turn and speed corrections, each with its own weight.
 */
using UnityEngine;

public interface ISteeringEnhancement {
    float GetTurnCorrectionWeight();
    float GetTurnCorrection();
    float GetSpeedCorrectionWeight();
    float GetSpeedCorrection();
}
