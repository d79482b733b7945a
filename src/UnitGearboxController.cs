/*
 * Holds a tracked unit's gear, steering and clutch state and turns them into per-side transmission
 * factors for the engine and gear-switching code. A gear index selects a ratio from Gearbox,
 * multiplied by TransmissionRatio, and a row of turn settings. The turn index then selects a
 * centered entry in that row, whose left and right factors split the drive between the tracks.
 * Changing gear drops the clutch to 0, and each frame it rises back toward 1 at ClutchSpeed.
 */
using UnityEngine;
using System;

/// <summary>
/// One steering setting: factors applied to each side's transmission. TurnRatio is their
/// difference, for example 0.65-0.35 = 0.3.
/// </summary>
public class TurnGear : UnityEngine.Object {
	public float LeftTransmission;
	public float RightTransmission;
	
	public float LeftBrake;
	public float RightBrake;
	
	public bool IsExtreme;
	
	public TurnGear(float leftTransmission, float rightTransmission, float leftBrake, float rightBrake, bool isExtreme) {
		LeftTransmission=leftTransmission;
		RightTransmission=rightTransmission;
		LeftBrake=leftBrake;
		RightBrake=rightBrake;
		IsExtreme=isExtreme;
	}
	
	public float TurnRatio {
		get {
			return LeftTransmission-RightTransmission;
		}
	}
}

public class UnitGearboxController : MonoBehaviour, IDeathListener, IGearboxController, IImmobilizeListener {
	public int _CurrentGearIndex;
	/// <summary>
	/// Index 0 is neutral with ratio 0, which zeroes every transmission in that gear. The effective
	/// transmission is TransmissionRatio times the entry, for example 12*15.4 = 184.8 for gear 1.
	/// </summary>
	public float[] Gearbox=new float[]{ 0, 15.4f, 10.2f, 7.15f, 4.86f, 3.16f, 2.11f, 1.61f, 0.98f };
	public float TransmissionRatio=12;
	
	public int _CurrentTurnIndex;
	/// <summary>
	/// Row 0 serves neutral and row 1 serves every other gear (see GetTurnGearbox). Neutral's row
	/// has opposite-signed factors, but they still multiply a zero gear ratio.
	/// </summary>
	public TurnGear[][] TurnGearbox=new TurnGear[][]{
		// Turn-right (left:0), turn-left(right:0)
		new TurnGear[]{
			new TurnGear(-0.5f, 0.5f, 0, 0, false),
			new TurnGear(0.5f, 0.5f, 0, 0, false),
			new TurnGear(0.5f, -0.5f, 0, 0, false)
		},
		new TurnGear[]{ 
			new TurnGear(0.35f, 0.65f, 0, 0, false),
			new TurnGear(0.48f, 0.52f, 0, 0, false),
			new TurnGear(0.5f, 0.5f, 0, 0, false),
			new TurnGear(0.52f, 0.48f, 0, 0, false),
			new TurnGear(0.65f, 0.35f, 0, 0, false)
		}
	};
	
	public float _Clutch=1;
	public float ClutchSpeed=1;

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
	
	// IGearboxController
	public int CurrentGearIndex {
		get {
			return _CurrentGearIndex;
		}
		set {
			_CurrentGearIndex=value;
			// Keeps the turn index valid for the new gear's row. Moving from a five-entry row
			// (-2..2) to neutral's three-entry row (-1..1) turns 2 into 1; otherwise the old index
			// would fall outside the array.
			_CurrentTurnIndex=System.Math.Min(_CurrentTurnIndex, CurrentTurnGearbox.Length/2);
			_CurrentTurnIndex=System.Math.Max(_CurrentTurnIndex, -((CurrentTurnGearbox.Length-1)/2));
		}
	}
	
	public int CurrentTurnIndex {
		get {
			return _CurrentTurnIndex;
		}
		set {
			// The valid range is -((n-1)/2) to n/2 for a row of n entries, so odd-length rows are
			// symmetric. Out-of-range values throw instead of being clamped.
			if (value>CurrentTurnGearbox.Length/2 || value<-((CurrentTurnGearbox.Length-1)/2))
				throw new System.ArgumentException();
			
			_CurrentTurnIndex=value;
		}
	}
	
	public int MinGearIndex {
		get {
			// If we ever want to use negatives reverse
			return 0;
		}
	}
	
	public int MaxGearIndex {
		get {
			return Gearbox.Length-1;
		}
	}
	
	public int GetMinTurnIndex(int gearIndex) {
		return -((GetTurnGearbox(gearIndex).Length-1)/2);
	}
	
	public int GetMaxTurnIndex(int gearIndex) {
		return GetTurnGearbox(gearIndex).Length/2;
	}
	
	public float GetTurnForIndex(int gearIndex, int turnIndex) {
		return GetTurnGearForIndex(gearIndex, turnIndex).TurnRatio;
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
	private bool IsImmobilized {
		get {
			IImmobilizable immobilizable=Immobilizable;
			return immobilizable!=null && immobilizable.IsImmobilized;
		}
	}

	public float GetGearForIndex(int gearIndex) {
		// Uses the absolute index, so a negative gear gets the same ratio as its positive
		// counterpart.
		return Gearbox[Mathf.Abs(gearIndex)];
	}
	
	public float CurrentGear {
		get {
			return GetGearForIndex(CurrentGearIndex);
		}
	}
	
	public TurnGear[] GetTurnGearbox(int gearIndex) {
		// Gears beyond the last row reuse that row, and negative gears use the row for their
		// absolute value.
		gearIndex=Mathf.Min(TurnGearbox.Length-1, Mathf.Abs(gearIndex));
		return TurnGearbox[gearIndex];
	}
	
	public TurnGear[] CurrentTurnGearbox {
		get {
			return GetTurnGearbox(CurrentGearIndex);
		}
	}
	
	public TurnGear GetTurnGearForIndex(int gearIndex, int turnIndex) {
		TurnGear[] gearbox=GetTurnGearbox(gearIndex);
		// Shifts the centered turn index to an array index: in a five-entry row, turn -2 is entry
		// 0 and turn 0 is entry 2.
		int i=turnIndex+(gearbox.Length-1)/2;
		return gearbox[i];
	}
	
	public TurnGear CurrentTurnGear {
		get {
			return GetTurnGearForIndex(CurrentGearIndex, CurrentTurnIndex);
		}
	}
	
	public float GetTransmissionForIndex(int gearIndex) {
		return TransmissionRatio*GetGearForIndex(gearIndex);
	}

	public float GetLeftTransmissionForIndex(int gearIndex, int turnIndex) {
		// Example: gear 1 with turn -2 (0.35, 0.65) gives left 184.8*0.35 = 64.68 and right
		// 184.8*0.65 = 120.12.
		return TransmissionRatio*GetGearForIndex(gearIndex)*GetTurnGearForIndex(gearIndex, turnIndex).LeftTransmission;
	}
	
	public float GetRightTransmissionForIndex(int gearIndex, int turnIndex) {
		return TransmissionRatio*GetGearForIndex(gearIndex)*GetTurnGearForIndex(gearIndex, turnIndex).RightTransmission;
	}
	
	public float Clutch {
		get {
			return _Clutch;
		}
		private set {
			_Clutch=value;
		}
	}
	
	/// <summary>
	/// True while the clutch is still engaging after a gear change, that is, below 0.99; the engine
	/// and gear-switching code treat this as not yet coupled.
	/// </summary>
	public bool IsClutchUp {
		get {
			return Clutch+0.01f<1;
		}
	}
	
	/// <summary>
	/// Ignored while dead or immobilized. Dropping the clutch to 0 removes wheel torque and
	/// coupling until UpdateClutch restores it, which takes about a second at ClutchSpeed 1.
	/// </summary>
	public void SwitchGear(int gearIndex) {
		if (IsDead || IsImmobilized)
			return;
		
		CurrentGearIndex=gearIndex;
		Clutch=0;
	}
	
	public void SwitchTurn(int turnIndex) {
		if (IsDead || IsImmobilized)
			return;
		
		CurrentTurnIndex=turnIndex;
	}
	
	// IDeathListener
	public void OnDeath() {
		CurrentTurnIndex=0;
	}
	
	// IImmobilizeListener
	public void OnImmobilized(bool value) {
		// Centers steering on any change of the flag, whether the unit becomes immobilized or
		// recovers.
		CurrentTurnIndex=0;
	}
	
	private void UpdateClutch() {
		Clutch=Mathf.Min(1, Clutch+ClutchSpeed*TimeDelta);
	}
	
	private void FixedUpdate() {
		if (UseFixedUpdate)
			UpdateClutch();
	}
	
	private void Update()
	{
		if (!UseFixedUpdate)
			UpdateClutch();
	}
}
