using UnityEngine;

/// <summary>
/// The explicit values leave gaps for adding new kinds between existing ones.
/// </summary>
public enum UnitType : int {
	HeavyTank = 10,
	Tank = 20,
	LightTank = 30,
	AntiTank = 40,
	SPArtillery = 50,
	AntiAir = 60
};

public enum MobilityType : int {
	VeryFast = 10,
	Fast = 20,
	Medium = 30,
	Slow = 40
};

public class UnitClass : MonoBehaviour, IUnitClass {
	
	public UnitType _UnitType;
	public MobilityType _MobilityType;
	
	public MobilityType MobilityType { get { return _MobilityType; } }
	public UnitType UnitType { get { return _UnitType; } }
}
