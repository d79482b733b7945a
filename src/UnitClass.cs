/*
 * Exposes the unit's type and mobility type, set in the inspector, as read-only IUnitClass
 * properties.
 */
using UnityEngine;

public class UnitClass : MonoBehaviour, IUnitClass {
	
	public UnitType _UnitType;
	public MobilityType _MobilityType;
	
	public MobilityType MobilityType { get { return _MobilityType; } }
	public UnitType UnitType { get { return _UnitType; } }
}
