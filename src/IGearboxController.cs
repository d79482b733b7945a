/*
 * Gearbox contract: current gear and turn indices, gear bounds and per-gear turn bounds, clutch
 * value and state, and transmission values looked up by gear, or by gear and turn for left, right
 * and turn.
 */
using UnityEngine;

public interface IGearboxController {
    int CurrentGearIndex { get; }
    int CurrentTurnIndex { get; }

    int MinGearIndex { get; }
    int MaxGearIndex { get; }

    int GetMinTurnIndex(int gearIndex);
    int GetMaxTurnIndex(int gearIndex);

    float Clutch { get; }
    bool IsClutchUp { get; }

    float GetTransmissionForIndex(int gearIndex);

    float GetLeftTransmissionForIndex(int gearIndex, int turnIndex);
    float GetRightTransmissionForIndex(int gearIndex, int turnIndex);
    float GetTurnForIndex(int gearIndex, int turnIndex);

    void SwitchGear(int gearIndex);
    void SwitchTurn(int turnIndex);
}
