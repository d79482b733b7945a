/*
 * Unit types; TrumpManager leaves LandMine out of winning counts.
 */
using UnityEngine;

public enum UnitType {
    LandMine,
    LightTank,
    MediumTank,
    HeavyTank,
    Artillery,
    AntiTank,
}
