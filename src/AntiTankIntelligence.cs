/*
 * Chooses what a turret aims at and whether it fires. On a throttled interval it scans
 * TargetManager's valid targets and splits them into enemies within AwarenessDistance, sorted
 * nearest first, and the single closest enemy beyond that distance. DoUpdate then refreshes
 * detection, revalidates and reselects Target and SoftTarget, and turns the mode into cannon
 * steering commands. Target is fired at, while SoftTarget is only tracked with fire held. DoUpdate
 * runs from FixedUpdate or Update depending on GameSpeedManager's SuperSpeed flag.
 */
using System;
using System.Linq;
using UnityEngine;

public class AntiTankIntelligence : MonoBehaviour {
    /// <summary>
    /// Static, so all instances share one generator for SelectNewTarget.
    /// </summary>
    private static System.Random RandomGen = new System.Random();
    public GameObject SoftTarget;
    public GameObject Target;
    public BehaviourMode BehaviourMode;

    public GameObject[] NearEnemies;
    public GameObject ClosestFarEnemy;

    private bool UseFixedUpdate {
        get {
            return GameSpeedManager.Instance.SuperSpeed;
        }
    }

    public float AwarenessDistance = 100;
    public float AwarenessInverseFalloff = 1.2f;
    /// <summary>
    /// The factor is clamped to at least 1, so this is never below AwarenessDistance; for example
    /// 100 * 1.2 = 120.
    /// </summary>
    public float OuterAwarenessDistance {
        get {
            return AwarenessDistance * Mathf.Max(1, AwarenessInverseFalloff);
        }
    }

    public float StrikingDistance {
        get {
            return CannonAimController.StrikingDistance;
        }
    }
    public float StrikingDistanceInverseFalloff = 1.2f;
    /// <summary>
    /// The current Target is dropped only once it is farther than this distance; for example a
    /// striking distance of 50 with factor 1.2 gives 60.
    /// </summary>
    public float OuterStrikingDistance {
        get {
            return StrikingDistance * Mathf.Max(1, StrikingDistanceInverseFalloff);
        }
    }

    /// <summary>
    /// Time in seconds of the last scan; Start backdates it.
    /// </summary>
    public float LastDetection = -1f;
    public float DetectionFrequency = 0.5f;

    public float MaxTargetDivergence = 5;

    public Vector3 LastTargetPosition;
    /// <summary>
    /// New targets are drawn at random from at most this many of the nearest enemies.
    /// </summary>
    public int NearEnemyCount = 3;

    /// <summary>
    /// Both queries apply the same validity test, and a distance exactly equal to AwarenessDistance
    /// counts as near, so each valid enemy lands in exactly one bucket. With no candidates,
    /// NearEnemies is empty and ClosestFarEnemy is null.
    /// </summary>
    private void DetectEnemies() {
        var tm = TargetManager.Instance;

        NearEnemies = tm.ValidTargets
            .Where(g => IsValidTarget(g) && Vector3.Distance(g.transform.position, gameObject.transform.position) <= AwarenessDistance)
            .OrderBy(g => Vector3.Distance(g.transform.position, gameObject.transform.position))
            .ToArray();

        ClosestFarEnemy = tm.ValidTargets
            .Where(g => IsValidTarget(g) && Vector3.Distance(g.transform.position, gameObject.transform.position) > AwarenessDistance)
            .OrderBy(g => Vector3.Distance(g.transform.position, gameObject.transform.position))
            .FirstOrDefault();

        LastDetection = Time.time;
    }

    private void UpdateDetection() {
        // The comparison is strict, so with a frequency of 0.5 the scan runs at most about twice a
        // second.
        if (Time.time - LastDetection > DetectionFrequency) {
            DetectEnemies();
        }
    }

    private ITeamAssignment TeamAssignment {
        get {
            return gameObject.GetComponent<ITeamAssignment>();
        }
    }

    private ICannonSteeringController CannonSteeringController {
        get {
            return gameObject.GetComponent<ICannonSteeringController>();
        }
    }

    private ICannonAimController CannonAimController {
        get {
            return gameObject.GetComponent<ICannonAimController>();
        }
    }

    private ICannonFireController CannonFireController {
        get {
            return gameObject.GetComponent<ICannonFireController>();
        }
    }

    /// <summary>
    /// A target with no team component is treated as an enemy, and one with no death controller is
    /// treated as alive. It must have a unit class and must not be a land mine.
    /// </summary>
    private bool IsValidTarget(GameObject target) {
        if (target == null)
            return false;
        var teamAssignment = target.GetComponent<ITeamAssignment>();
        var deathController = target.GetComponent<IDeathController>();
        var unitClass = target.GetComponent<IUnitClass>();

        return (teamAssignment == null || teamAssignment.IsEnemy(gameObject)) && (deathController == null || !deathController.IsDead) && unitClass != null && unitClass.UnitType != UnitType.LandMine;
    }

    private void UpdateFireAtTarget(GameObject target) {
        var css = CannonSteeringController;

        css.SetTargetPosition(target.transform.position);

        // The cannon always turns toward the target but fires only while the steering controller
        // reports the target as visible.
        if (css.IsTargetVisible(target)) {
            css.SetFireMode(FireMode.ContinuoutFire);
        }
        else {
            css.SetFireMode(FireMode.HoldFire);
        }
    }

    private void UpdateFollowTarget(GameObject target) {
        var css = CannonSteeringController;

        css.SetTargetPosition(target.transform.position);
        css.SetFireMode(FireMode.HoldFire);
    }

    private void UpdateCannonIdle() {
        var css = CannonSteeringController;

        css.SetConstantTurn(0);
        css.SetFireMode(FireMode.HoldFire);
    }

    private void UpdateAtEase() {
        UpdateCannonIdle();
    }

    /// <summary>
    /// Priority is Target, then SoftTarget, then idle.
    /// </summary>
    private void UpdateEngaged() {
        if (Target != null) {
            UpdateFireAtTarget(Target);
        } else if (SoftTarget != null) {
            UpdateFollowTarget(SoftTarget);
        } else {
            UpdateCannonIdle();
        }
    }

    private void UpdateBehaviour() {
        if (BehaviourMode == BehaviourMode.AtEase) {
            UpdateAtEase();
        } else if (BehaviourMode == BehaviourMode.Engaged) {
            UpdateEngaged();
        }
    }

    public GameObject SelectNewTarget() {
        // For example, with 5 near enemies and a count of 3, the index is 0, 1 or 2. The list must
        // be non-empty; UpdateBehaviourMode checks this before calling.
        var index = RandomGen.Next(0, Math.Min(NearEnemyCount, NearEnemies.Length));
        return NearEnemies[index];
    }

    private void UpdateBehaviourMode() {
        // Validity is checked before distance. Nothing in this method switches the mode back to
        // AtEase.
        if (Target != null && !IsValidTarget(Target))
            Target = null;

        if (Target != null && (Vector3.Distance(Target.transform.position, gameObject.transform.position) > OuterStrikingDistance))
            Target = null;

        if (SoftTarget != null && !IsValidTarget(SoftTarget))
            SoftTarget = null;

        if (Target == null && NearEnemies.Length > 0) {
            BehaviourMode = BehaviourMode.Engaged;
            Target = SelectNewTarget();
            // The new target also becomes the SoftTarget, so it is still followed if it later
            // leaves striking range.
            SoftTarget = Target;
        }

        // Far enemies are only tracked, never fired at, and they do not switch the mode to
        // Engaged.
        if (BehaviourMode != BehaviourMode.AtEase && Target == null && SoftTarget == null && ClosestFarEnemy != null) {
            SoftTarget = ClosestFarEnemy;
        }
    }

    /// <summary>
    /// Detection comes first so that target selection sees fresh lists, and behaviour comes last so
    /// the commands reflect the targets just chosen.
    /// </summary>
    private void DoUpdate() {
        UpdateDetection();
        UpdateBehaviourMode();
        UpdateBehaviour();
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
        // Backdating by a random amount up to DetectionFrequency spreads the scans of many units
        // across different frames.
        LastDetection = Time.time - UnityEngine.Random.Range(0, DetectionFrequency);
    }
}
