/*
 * Picks gears automatically from the unit's speed and engine RPM, using the gearbox, engine and
 * vehicle interfaces on the same object. Each gear gets a speed band derived from the transmission
 * ratios and the vehicle's MaxSpeed. A switch happens when the speed leaves the current band or
 * the engine revs up in neutral, and only while the clutch is fully engaged.
 */
using UnityEngine;
using System;

public class UnitGearSwitchController : MonoBehaviour {
	public float MinSpeedRatio=0.7f;
	public float MaxSpeedRatio=0.9f;
	
	public float MinRPMRatio=1.1f;
	
	private bool UseFixedUpdate {
		get {
			return GameSpeedManager.Instance.SuperSpeed;
		}
	}

	private IVehicleController VehicleController {
		get {
			return gameObject.GetComponent<IVehicleController>();
		}
	}
	
	private IEngineController EngineController {
		get {
			return gameObject.GetComponent<IEngineController>();
		}
	}
	
	private IGearboxController GearboxController {
		get {
			return gameObject.GetComponent<IGearboxController>();
		}
	}
	
	/// <summary>
	/// Lower band edge is the speed the gear below reaches at MinSpeedRatio of its top. With
	/// MaxSpeed 20 and the default ratios, gear 2 starts at 20*11.76/184.8*0.7 ≈ 0.89. Gears 0 and
	/// 1 have no lower edge.
	/// </summary>
	private float GetMinGearSpeed(int gearIndex) {
		if (Math.Abs(gearIndex)<=1)
			return Mathf.Sign(gearIndex)*float.NegativeInfinity;
		
		float maxTrans=GearboxController.GetTransmissionForIndex(GearboxController.MaxGearIndex);
		int next=Math.Max(gearIndex-1, 0);
		return VehicleController.MaxSpeed*maxTrans/GearboxController.GetTransmissionForIndex(next)*MinSpeedRatio;
	}
	
	/// <summary>
	/// Upper band edge is MaxSpeedRatio of the gear's top speed. With MaxSpeed 20, gear 1 ends at
	/// 20*11.76/184.8*0.9 ≈ 1.15, above gear 2's start at 0.89, and this overlap keeps gears from
	/// flipping back and forth. The top gear ends at 0.9*MaxSpeed.
	/// </summary>
	private float GetMaxGearSpeed(int gearIndex) {
		if (gearIndex==0)
			return Mathf.Sign(gearIndex)*float.PositiveInfinity;
		
		float maxTrans=GearboxController.GetTransmissionForIndex(GearboxController.MaxGearIndex);
		return VehicleController.MaxSpeed*maxTrans/GearboxController.GetTransmissionForIndex(gearIndex)*MaxSpeedRatio;
	}
	
	private int FindAppropriateGearIndex() {
		IGearboxController controller=GearboxController;
		
		float speed=VehicleController.Speed;
		
		// Returns the lowest non-neutral gear whose band holds the speed within 0.01; the top gear
		// also accepts any speed above its band.
		for(int gearIndex=controller.MinGearIndex; gearIndex<=controller.MaxGearIndex; gearIndex++) {
			if (gearIndex==0)
				continue;
			
			if (speed+0.01f>=GetMinGearSpeed(gearIndex)) {
				if (speed-0.01f<=GetMaxGearSpeed(gearIndex) || 
					gearIndex==controller.MaxGearIndex)
					return gearIndex;
			}
		}
		
		throw new ArgumentException();
	}
	
	private void SwitchGears() {
		IGearboxController controller=GearboxController;
		
		IEngineController engineController=EngineController;
		IVehicleController vehicleController=VehicleController;
		
		// Drops to neutral when the engine falls below idle with the unit nearly stopped.
		// SwitchGear zeroes the clutch, so the block below is skipped this frame.
		if (EngineController.EngineRPM<EngineController.MinEngineRPM && vehicleController.Speed<0.5f)
			controller.SwitchGear(0);
		
		// A gear change resets the clutch to 0, so no further switch happens until it has
		// re-engaged, which acts as a cooldown between shifts.
		if (!controller.IsClutchUp) {
			bool doSwitch=false;
			
			// From neutral, engages a gear once RPM passes MinRPMRatio times idle, which is 880 by
			// default.
			if  ((controller.CurrentGearIndex==0 && engineController.EngineRPM>engineController.MinEngineRPM*MinRPMRatio) ||
				(vehicleController.Speed>=GetMaxGearSpeed(controller.CurrentGearIndex) && controller.CurrentGearIndex<controller.MaxGearIndex)) {
				doSwitch=true;
			} else if (vehicleController.Speed<=GetMinGearSpeed(controller.CurrentGearIndex) && controller.CurrentGearIndex>1) {
				doSwitch=true;
			}
			
			if (doSwitch) {
				int newGear=FindAppropriateGearIndex();
				
				if (newGear!=controller.CurrentGearIndex) {
					controller.SwitchGear(newGear);
					return;
				}
			}
		}
	}
	
	private void TestSpeedRanges() {
		IGearboxController controller=GearboxController;
		
		float prev=0;
		for(int gearIndex=controller.MinGearIndex; gearIndex<=controller.MaxGearIndex; gearIndex++) {
			if (gearIndex==0)
				continue;
			
			float gearMinSpeed=GetMinGearSpeed(gearIndex);
			float gearMaxSpeed=GetMaxGearSpeed(gearIndex);
			
			prev=gearMaxSpeed;
		}
	}
	
	private void Start() {
		TestSpeedRanges();
	}
	
	private void FixedUpdate() {
		if (UseFixedUpdate)
			SwitchGears();
	}
	
	private void Update()
	{
		if (!UseFixedUpdate)
			SwitchGears();
	}
}
