/*
 * Drives a tracked unit's wheel colliders from a simulated engine, reading gear, turn and clutch
 * state from the IGearboxController on the same object. Each update first smooths the
 * grounded-wheel RPM of each track. It then moves the engine RPM by friction, throttle and
 * coupling to those wheels. Last, it turns the gap between engine and wheel RPM into motor torque,
 * minus engine braking, spread over the grounded wheels. GameSpeedManager's SuperSpeed flag
 * chooses between Update and FixedUpdate and the matching time delta, and death or immobilization
 * cuts the throttle.
 */
using UnityEngine;

public class UnitEngineController : MonoBehaviour, IDeathListener, IEngineController, IImmobilizeListener {
	public float _MinEngineRPM=800;
	public float _MaxEngineRPM=3000;
	
	public float MaxEngineTorque=2000;
	public float TransmissionLooseness=200;
	public float MaxEngineBrake=10;
	public float MaxEngineAccelerationPerSecond=500;
	
	public WheelCollider[] LeftWheels;
	public WheelCollider[] RightWheels;
	
	/// <summary>
	/// Both Update and FixedUpdate check this, so only one of them runs DoUpdate, and TimeDelta
	/// picks the delta that matches that loop.
	/// </summary>
	private bool UseFixedUpdate {
		get {
			return GameSpeedManager.Instance.SuperSpeed;
		}
	}
	
	private float TimeDelta {
		get {
			return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime;
		}
	}
	
	// IEngineController
	public float MinEngineRPM { 
		get { 
			return _MinEngineRPM; 
		} 
	}
	public float MaxEngineRPM { 
		get { 
			return _MaxEngineRPM; 
		} 
	}
	
	public float _EngineRPM;
	public float EngineRPM { 
		get { 
			return _EngineRPM; 
		} 
		set {
			_EngineRPM=value;
		}
	}

	private float AvgLeftTrackRPM;
	private float AvgRightTrackRPM;

	private IGearboxController GearboxController { 
		get {
			return gameObject.GetComponent<IGearboxController>();
		} 
	}
	
	/// <summary>
	/// Averages rpm over grounded wheels only, so airborne wheels are left out; with none grounded
	/// the divisor is forced to 1 and the result is 0.
	/// </summary>
	private float GetTrackRPM(WheelCollider[] wheels) {
		float rpm=0;
		int count=0;
		
		foreach(WheelCollider wheel in wheels) {
			if (wheel.isGrounded) {
				rpm+=wheel.rpm;
				count+=1;
			}
		}
		
		if (count==0)
			count=1;
		
		return rpm/count;
	}
	
	public void UpdateWheelRPM() {
		float left=LeftTrackRPM;
		float right=RightTrackRPM;
		
		// Exponential smoothing with TimeDelta as the weight: at delta 0.02, an average of 100 and
		// a new reading of 200, the average becomes 100*0.98+200*0.02 = 102.
		AvgLeftTrackRPM = AvgLeftTrackRPM*(1-TimeDelta)+left*TimeDelta;
		AvgRightTrackRPM = AvgRightTrackRPM*(1-TimeDelta)+right*TimeDelta;
	}
	
	private float AvgTrackRPM {
		get {
			IGearboxController gearbox=GearboxController;
			float leftTrans=gearbox.GetLeftTransmissionForIndex(gearbox.CurrentGearIndex, gearbox.CurrentTurnIndex);
			float rightTrans=gearbox.GetRightTransmissionForIndex(gearbox.CurrentGearIndex, gearbox.CurrentTurnIndex);
			
			// Weights each smoothed track by its side transmission. In neutral the gear ratio is
			// 0, so both weights vanish and are replaced by 1, giving the plain mean. Going
			// straight in gear 1, each side is 12*15.4*0.5 = 92.4, which also gives the mean.
			if (Mathf.Abs(leftTrans)+Mathf.Abs(rightTrans) < 0.01f) {
				leftTrans=1;
				rightTrans=1;
			}
			
			return (AvgLeftTrackRPM*leftTrans+AvgRightTrackRPM*rightTrans)/(Mathf.Abs(leftTrans)+Mathf.Abs(rightTrans));
		}
	}

	private float LeftTrackRPM { 
		get {
			return GetTrackRPM(LeftWheels);
		} 
	}
	private float RightTrackRPM { 
		get { 
			return GetTrackRPM(RightWheels);
		} 
	}
	
	/// <summary>
	/// Unlike AvgTrackRPM, this uses the unsmoothed wheel RPM and sums the two weighted sides
	/// instead of averaging them.
	/// </summary>
	public float TrackRPM { 
		get { 
			IGearboxController controller=GearboxController;
			return LeftTrackRPM*controller.GetLeftTransmissionForIndex(controller.CurrentGearIndex, controller.CurrentTurnIndex)
				+RightTrackRPM*controller.GetRightTransmissionForIndex(controller.CurrentGearIndex, controller.CurrentTurnIndex);
		} 
	}
	
	/// <summary>
	/// Torque ramps from 0 to MaxEngineTorque as the engine runs ahead of the wheel-side RPM by up
	/// to TransmissionLooseness, and is scaled by the clutch. Example in gear 1 (transmission
	/// 184.8) with tracks at 5 rpm: the wheel side gives 924, so an engine at 1024 is 100 ahead,
	/// 100/200 = 0.5, and the torque is 1000 at full clutch.
	/// </summary>
	public float GetEngineTorque(int gearIndex) {
		if (gearIndex==0)
			return 0;
		
		IGearboxController controller=GearboxController;
		
		float trans=AvgTrackRPM*controller.GetTransmissionForIndex(gearIndex);
		return Mathf.Min(1, Mathf.Max(0, EngineRPM-trans)/TransmissionLooseness)*controller.Clutch*MaxEngineTorque;
	}
	
	public float EngineTorque {
		get {
			return GetEngineTorque(GearboxController.CurrentGearIndex);
		}
	}
	
	/// <summary>
	/// Brakes when the tracks turn more than 10% faster than the engine RPM can carry through the
	/// current gear. It reaches MaxEngineBrake once that excess is a tenth of the track speed at
	/// top RPM. Example in gear 8 (11.76): an engine at 800 allows 74.8, top RPM allows 255.1, and
	/// tracks at 100 give 25.2/255.1*10 ≈ 0.99, nearly full brake. In neutral the divisions by zero
	/// give infinities for positive RPM, and the result is 0.
	/// </summary>
	public float EngineBrake {
		get {
			IGearboxController gearController=GearboxController;
			
			float trans=AvgTrackRPM;
			float throttledTrans=EngineRPM/gearController.GetTransmissionForIndex(gearController.CurrentGearIndex)*1.1f;
			float maxTrans=MaxEngineRPM/gearController.GetTransmissionForIndex(gearController.CurrentGearIndex);
			
			return Mathf.Min(1, Mathf.Max(0, trans-throttledTrans)
				/maxTrans*10
				)*gearController.Clutch*MaxEngineBrake;
		}
	}
	
	/// <summary>
	/// Scaled by the side transmission, so the brake follows the turn split and gear ratio the same
	/// way the track torques do.
	/// </summary>
	public float LeftTrackEngineBrake { 
		get {
			IGearboxController gearController=GearboxController;
			return EngineBrake*gearController.GetLeftTransmissionForIndex(gearController.CurrentGearIndex, gearController.CurrentTurnIndex);
		}
	}
	
	public float RightTrackEngineBrake { 
		get {
			IGearboxController gearController=GearboxController;
			return EngineBrake*gearController.GetRightTransmissionForIndex(gearController.CurrentGearIndex, gearController.CurrentTurnIndex);
		}
	}
	
	public float GearTorque {
		get {
			IGearboxController gearController=GearboxController;
			return EngineTorque*gearController.GetTransmissionForIndex(gearController.CurrentGearIndex);
		}
	}
	
	public float LeftTrackTorque { 
		get {
			IGearboxController gearController=GearboxController;
			return EngineTorque*gearController.GetLeftTransmissionForIndex(gearController.CurrentGearIndex, gearController.CurrentTurnIndex);
		} 
	}
	public float RightTrackTorque { 
		get {
			IGearboxController gearController=GearboxController;
			return EngineTorque*gearController.GetRightTransmissionForIndex(gearController.CurrentGearIndex, gearController.CurrentTurnIndex);
		} 
	}
	
	public float _Throttle;
	
	public float Throttle {
		get {
			return _Throttle;
		}
		private set {
			_Throttle=value;
		}
	}
	/// <summary>
	/// Input is dropped while dead or immobilized; OnDeath and OnImmobilized also zero any throttle
	/// already set.
	/// </summary>
	public void SetThrottle(float throttle) {
		if (IsDead || IsImmobilized)
			return;
		
		Throttle=throttle;
	}
	
	private void UpdateEngineRPM() {
		IGearboxController gearController=GearboxController;
		
		// Decrease RPM
		EngineRPM = EngineRPM-0.2f*MaxEngineAccelerationPerSecond*TimeDelta;
		
		// Throttle raises RPM only in neutral or once the clutch has finished engaging. While the
		// clutch is still slipping after a gear change, the engine just holds its floor of
		// MinEngineRPM.
		if (!gearController.IsClutchUp || gearController.CurrentGearIndex==0)
			EngineRPM = Mathf.Max(MinEngineRPM, EngineRPM)+Throttle*1.2f*MaxEngineAccelerationPerSecond*TimeDelta;
		else
			EngineRPM = Mathf.Max(MinEngineRPM, EngineRPM);
		
		EngineRPM = Mathf.Min(EngineRPM, MaxEngineRPM);
		
		// Pulls RPM toward the wheel-side RPM at a rate of 100/transmission*clutch*TimeDelta, so
		// low gears couple slowly. At delta 0.02 and full clutch, gear 1 (184.8) blends about
		// 0.011 per frame and gear 8 (11.76) about 0.17.
		if (gearController.CurrentGearIndex!=0) {
			float leftTrans=AvgTrackRPM*gearController.GetTransmissionForIndex(gearController.CurrentGearIndex);
			float factor=Mathf.Min(1, 100/gearController.GetTransmissionForIndex(gearController.CurrentGearIndex)*gearController.Clutch*TimeDelta);
			
			EngineRPM=factor*Mathf.Sign(EngineRPM)*Mathf.Abs(leftTrans)+(1-factor)*EngineRPM;
		}
	}
	
	private void UpdateWheelTorque() {
		float leftTorque=LeftTrackTorque;
		float rightTorque=RightTrackTorque;
		float leftBrake=LeftTrackEngineBrake;
		float rightBrake=RightTrackEngineBrake;
		
		// Torque and brake for each side are split evenly among that side's grounded wheels.
		// Airborne wheels get zero, so count is only divided by when at least one wheel is
		// grounded.
		int count=0;
		
		foreach(WheelCollider wheel in LeftWheels)
			if (wheel.isGrounded)
				count++;
		
		foreach(WheelCollider wheel in LeftWheels) {
			if (wheel.isGrounded)
				wheel.motorTorque=leftTorque/count-leftBrake/count;
			else
				wheel.motorTorque=0;
		}

		count=0;		
		foreach(WheelCollider wheel in RightWheels)
			if (wheel.isGrounded)
				count++;
		
		foreach(WheelCollider wheel in RightWheels) {
			if (wheel.isGrounded)
				wheel.motorTorque=rightTorque/count-rightBrake/count;
			else
				wheel.motorTorque=0;
		}
	}
	
	// IDeathListener
	public void OnDeath() {
		Throttle=0;
	}
	
	// IImmobilizeListener
	public void OnImmobilized(bool value) {
		// Only becoming immobilized cuts the throttle; recovering leaves it at 0 until SetThrottle
		// is called again.
		if (value)
			Throttle=0;
	}

	private IDeathController DeathController {
		get {
			return gameObject.GetComponent<IDeathController>();
		}
	}
	private IImmobilizable Immobilizable {
		get {
			return gameObject.GetComponent<IImmobilizable>();
		}
	}
	private bool IsDead {
		get {
			return DeathController.IsDead;
		}
	}
	/// <summary>
	/// An absent IImmobilizable counts as not immobilized.
	/// </summary>
	private bool IsImmobilized {
		get {
			IImmobilizable immobilizable=Immobilizable;
			return immobilizable!=null && immobilizable.IsImmobilized;
		}
	}
	
	/// <summary>
	/// Order matters: the smoothed track RPM feeds the engine RPM step, and the new engine RPM
	/// feeds the torque step in the same frame.
	/// </summary>
	private void DoUpdate() {
		UpdateWheelRPM();
		UpdateEngineRPM();
		UpdateWheelTorque();
	}
	
	private void FixedUpdate() {
		if (UseFixedUpdate)
			DoUpdate();
	}
	
	private void Update()
	{
		if (!UseFixedUpdate)
			DoUpdate();
	}
}
