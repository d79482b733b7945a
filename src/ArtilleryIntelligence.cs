/*
 * Picks targets for a cannon-carrying unit and turns that choice into orders for its steering
 * controller. Each tick, DoUpdate runs three steps in a fixed order. UpdateDetection refreshes
 * NearEnemies and ClosestFarEnemy from TargetManager at most once per DetectionFrequency.
 * UpdateBehaviourMode then drops stale targets and picks a hard Target or a SoftTarget.
 * UpdateBehaviour then either fires at Target, follows SoftTarget without firing, or idles. The
 * tick runs from FixedUpdate when GameSpeedManager reports SuperSpeed and from Update otherwise,
 * so exactly one of the two drives DoUpdate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class ArtilleryIntelligence : MonoBehaviour {
	private bool UseFixedUpdate {
		get {
			return GameSpeedManager.Instance.SuperSpeed;
		}
	}

	public GameObject SoftTarget;
	public GameObject Target;

	public BehaviourMode BehaviourMode;

	public float AwarenessDistance = 100;
	public float AwarenessInverseFalloff = 1.2f;
	/// <summary>
	/// Outer radius derived from AwarenessDistance. For example, 100 * max(1, 1.2) = 120. A falloff
	/// below 1 is clamped, so the outer radius is never smaller than AwarenessDistance.
	/// </summary>
	public float OuterAwarenessDistance {
		get {
			return AwarenessDistance * Mathf.Max (1.0f, AwarenessInverseFalloff);
		}
	}

	public float StrikingDistance {
		get {
			return CannonAimController.StrikingDistance;
		}
	}
	public float StrikingDistanceInverseFalloff = 1.2f;
	/// <summary>
	/// Used by UpdateBehaviourMode as the range at which an existing Target is dropped. For
	/// example, a striking distance of 30 gives 30 * 1.2 = 36, so a locked target is kept until it
	/// moves past 36 units.
	/// </summary>
	public float OuterStrikingDistance {
		get {
			return StrikingDistance * Mathf.Max (1.0f, StrikingDistanceInverseFalloff);
		}
	}

	/// <summary>
	/// These four properties call GetComponent on every access and cache nothing, so each call
	/// reflects the components currently on the object.
	/// </summary>
	private ITeamAssignment TeamAssignment {
		get {
			return this.gameObject.GetComponent<ITeamAssignment>();
		}
	}
	private ICannonSteeringController CannonSteeringController {
		get {
			return this.gameObject.GetComponent<ICannonSteeringController>();
		}
	}
	private ICannonAimController CannonAimController {
		get {
			return this.gameObject.GetComponent<ICannonAimController>();
		}
	}
	private ICannonFireController CannonFireController {
		get {
			return this.gameObject.GetComponent<ICannonFireController>();
		}
	}

	/// <summary>
	/// Static, so one generator is shared by every ArtilleryIntelligence instance.
	/// </summary>
	private static System.Random RandomGen = new System.Random();


	public GameObject[] NearEnemies;
	public GameObject ClosestFarEnemy;
	public Vector3 LastTargetPosition;

	private bool EnemyPreference(GameObject g, GameObject h) {
		return false;
	}

	/// <summary>
	/// Time of the last scan; Start overwrites it before the first tick.
	/// </summary>
	public float LastDetection = -1;
	public float DetectionFrequency = 0.5f;
	public float MaxTargetDivergence = 5.0f;
	public int NearEnemyCount = 3;
	
	/// <summary>
	/// Also true for objects that have no IUnitClass at all.
	/// </summary>
	private bool IsNonArtillery(GameObject g) {
		IUnitClass uc = g.GetComponent<IUnitClass> ();
		return uc == null || uc.UnitType != UnitType.Artillery;
	}

	private void DetectEnemies() {
		TargetManager tm = TargetManager.Instance;
		float blindSpotDistance = CannonAimController.BlindSpotDistance;
		// Aware enemies lie between the blind-spot distance and AwarenessDistance, inclusive at
		// both ends. The query is lazy, so Any and the later ToArray each evaluate it again.
		IEnumerable<GameObject> awareEnemies = from g in tm.ValidTargets
				where IsValidTarget (g) && Vector3.Distance (g.transform.position, this.gameObject.transform.position) <= AwarenessDistance && Vector3.Distance (g.transform.position, this.gameObject.transform.position) >= blindSpotDistance
				select g;

		// When any non-artillery enemy is in awareness range, artillery is removed from both
		// lists, so artillery is only targeted when nothing else is near. The flag comes from the
		// near set only, so with no near enemies the far list may still contain artillery.
		bool anyNonArtillery = awareEnemies.Any (IsNonArtillery);
		if (anyNonArtillery) {
			awareEnemies = awareEnemies.Where(IsNonArtillery);
		}

		NearEnemies = (from g in awareEnemies
			orderby Vector3.Distance (g.transform.position, this.gameObject.transform.position) ascending
			select g).ToArray ();

		// Far enemies have no blind-spot test. Enemies inside the blind spot therefore appear in
		// neither list.
		IEnumerable<GameObject> farEnemies = from g in tm.ValidTargets
		where IsValidTarget (g) && Vector3.Distance (g.transform.position, this.gameObject.transform.position) > AwarenessDistance
		select g;

		if (anyNonArtillery) {
			farEnemies = farEnemies.Where (IsNonArtillery);
		}

		ClosestFarEnemy = (from g in farEnemies
			orderby Vector3.Distance (g.transform.position, this.gameObject.transform.position) ascending
			select g).FirstOrDefault ();

		LastDetection = Time.time;
	}

	private void UpdateDetection() {
		// With DetectionFrequency 0.5, a scan runs once more than 0.5 s have passed since
		// LastDetection.
		if (Time.time - LastDetection > DetectionFrequency) {
			DetectEnemies ();
		}
	}


	/// <summary>
	/// Objects without ITeamAssignment or IDeathController pass those checks. An IUnitClass is
	/// required, and land mines are excluded.
	/// </summary>
	private bool IsValidTarget(GameObject target) {
		// Reject null target
		if (target == null) {
			return false;
		}
		
		// Reject friendly targets
		ITeamAssignment ta = target.GetComponent<ITeamAssignment> ();
		if (ta != null && !ta.IsEnemy (this.gameObject)) {
			return false;
		}
		
		// Reject dead targets
		IDeathController dc = target.GetComponent<IDeathController> ();
		if (dc != null && dc.IsDead) {
			return false;
		}

		// Verify unit class exists
		IUnitClass uc = target.GetComponent<IUnitClass> ();
		if (uc == null) {
			return false;
		}

		// Verify unit has valid class
		if (uc.UnitType == UnitType.LandMine) {
			return false;
		}

		return true;
	}

	private void UpdateFireAtTarget(GameObject target) {
		ICannonSteeringController cc = CannonSteeringController;
		cc.SetTargetPosition (target.transform.position);
		// The cannon tracks the target's position every tick but only fires while the aim
		// controller reports the target visible.
		if (cc.IsTargetVisible (target)) {
			cc.SetFireMode (FireMode.ContinuoutFire);
		} else {
			cc.SetFireMode (FireMode.HoldFire);
		}
	}

	private void UpdateFollowTarget(GameObject target) {
		ICannonSteeringController cc = CannonSteeringController;
		cc.SetTargetPosition (target.transform.position);
		cc.SetFireMode (FireMode.HoldFire);
	}

	private void UpdateCannonIdle() {
		ICannonSteeringController cc = CannonSteeringController;
		cc.SetFireMode (FireMode.HoldFire);
		// SetConstantTurn also clears the steering controller's target-direction and
		// target-position flags, so horizontal turning stops.
		cc.SetConstantTurn (0);
	}

	private void UpdateAtEase() {
		UpdateCannonIdle ();
	}

	/// <summary>
	/// Priority order: a hard Target is fired at, a SoftTarget is only followed, and with neither
	/// the cannon idles.
	/// </summary>
	private void UpdateEngaged() {
		if (Target != null) {
			UpdateFireAtTarget (Target);
		} else if (SoftTarget != null) {
			UpdateFollowTarget (SoftTarget);
		} else {
			UpdateCannonIdle();
		}
	}

	/// <summary>
	/// Any mode other than AtEase or Engaged issues no orders, so the steering controller keeps its
	/// last settings.
	/// </summary>
	private void UpdateBehaviour() {
		if (BehaviourMode == BehaviourMode.AtEase) {
			UpdateAtEase ();
		} else if (BehaviourMode == BehaviourMode.Engaged) {
			UpdateEngaged ();
		}
	}
	
	/// <summary>
	/// Next's upper bound is exclusive, so the index is drawn from 0 to min(NearEnemyCount, count)
	/// - 1. With 3 or more near enemies and a count of 3 it is 0, 1 or 2. With one enemy index 0 is
	/// returned. Callers must ensure NearEnemies is not empty.
	/// </summary>
	public GameObject SelectNewTarget() {
		int targetIndex = RandomGen.Next (0, Math.Min (NearEnemyCount, NearEnemies.Length));
		return NearEnemies [targetIndex];
	}

	private void UpdateBehaviourMode() {
		// Target is dropped when it becomes invalid or moves beyond OuterStrikingDistance.
		// SoftTarget is dropped only when it becomes invalid.
		if (Target != null && !IsValidTarget (Target)) {
			Target = null;
		}

		if (Target != null && Vector3.Distance (Target.transform.position, this.gameObject.transform.position) > OuterStrikingDistance) {
			Target = null;
		}

		if (SoftTarget != null && !IsValidTarget (SoftTarget)) {
			SoftTarget = null;
		}

		// This is the only place this class changes BehaviourMode, and nothing here sets AtEase
		// again. A new pick becomes both Target and SoftTarget.
		if (Target == null && NearEnemies.Length > 0) {
			BehaviourMode = BehaviourMode.Engaged;
			Target = SelectNewTarget ();
			SoftTarget = Target;
		}

		// A far enemy is only followed, never fired at, and only when the unit is not AtEase.
		if (BehaviourMode != BehaviourMode.AtEase && Target == null && SoftTarget == null && ClosestFarEnemy != null) {
			SoftTarget = ClosestFarEnemy;
		}
	}

	/// <summary>
	/// Detection must run first so that mode selection sees fresh lists, and behaviour then acts on
	/// the targets that mode selection produced.
	/// </summary>
	private void DoUpdate() {
		UpdateDetection ();
		UpdateBehaviourMode ();
		UpdateBehaviour ();
	}

	private void FixedUpdate() {
		if (UseFixedUpdate) {
			DoUpdate();
		}
	}

	private void Update() {
		if (!UseFixedUpdate) {
			DoUpdate();
		}
	}

	private void Start() {
		// Backdating by a random fraction of DetectionFrequency makes each unit's first scan come
		// at a different moment, which spreads the scans of many units across frames.
		LastDetection = Time.time - UnityEngine.Random.Range(0.0f, DetectionFrequency);
	}
}
