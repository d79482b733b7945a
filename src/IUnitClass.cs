/*
 * Reports UnitType and MobilityType; TrumpManager reads both when counting units.
 */
using UnityEngine;

public interface IUnitClass {
    UnitType UnitType { get; }
    MobilityType MobilityType { get; }
}
