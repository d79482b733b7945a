/*
 * Drives an AI tank by scanning for enemies, keeping a target and a mode, and sending steering and
 * cannon commands to sibling components. Each tick DoUpdate runs detection, then target upkeep,
 * then behaviour, from Update or FixedUpdate depending on GameSpeedManager's SuperSpeed. Detection
 * refreshes NearEnemies and FarEnemies from TargetManager's shared list every DetectionFrequency
 * seconds, and targets are picked only from those arrays. When engaged, a strategy is chosen from
 * the nearby group's dominant unit class against this tank's own class and kept for
 * StrategyChoiceFrequency seconds. That strategy makes the hull follow, charge or circle, while
 * the cannon fires on a visible target.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TankIntelligence : MonoBehaviour {
    public GameObject SoftTarget = null;
    public GameObject Target = null;
    public BehaviourMode BehaviourMode = BehaviourMode.AtEase;
    public GameObject[] NearEnemies;
    public GameObject[] FarEnemies;
    /// <summary>
    /// Captured once in Start; the at-ease destination and the swirl orbit radius are both measured
    /// from them.
    /// </summary>
    private Vector3 OriginalForward;
    private Vector3 OriginalPosition;
    public Vector3 LastTargetPosition = Vector3.zero;
    public TankStrategy LighterTankStrategy;
    /// <summary>
    /// Group center and destination of the last swirl pick; UpdateRandomWander compares against
    /// them to decide whether to pick again.
    /// </summary>
    private Vector3? RandomWanderCenter = null;
    public Vector3? RandomWanderTarget = null;
    public TankStrategy CurrentStrategy;

    /// <summary>
    /// Each InverseFalloff widens its distance into an outer band, clamped to at least 1, so a
    /// value below 1 leaves no band.
    /// </summary>
    public float AwarenessDistance = 100;
    public float AwarenessInverseFalloff = 1.2f;
    public float FarFollowDistance = 80;
    public float CloseFollowDistance = 50;
    public float FollowInverseFalloff = 1.2f;
    public float StrikingInverseFalloff = 1.2f;

    public float LastDetection = -1;
    public float DetectionFrequency = 0.5f;

    public float AtEaseSpeed = 15;

    /// <summary>
    /// GetUnitTypeStrategy chooses among these and LighterTankStrategy by comparing the enemy's
    /// class with this tank's own.
    /// </summary>
    public TankStrategy ArtilleryStrategy = TankStrategy.Charge;
    public TankStrategy AntiTankStrategy = TankStrategy.Charge;
    public TankStrategy SameTankStrategy = TankStrategy.Follow;
    public TankStrategy HeavierTankStrategy = TankStrategy.RandomWander;
    private float SwirlDistance = 65;
    private float SwirlAngle = 60;
    /// <summary>
    /// Radius of the current orbit; -1 means not yet chosen, so GetSwirlTargetPosition computes it
    /// once, and UpdateEngaged resets it whenever the strategy is not RandomWander.
    /// </summary>
    private float SwirlOrbit = -1;
    public float LastStrategyChoice = -1;
    public float StrategyChoiceFrequency = 2;

    /// <summary>
    /// Static, so one generator is shared by every TankIntelligence instance.
    /// </summary>
    private static System.Random RandomGen = new System.Random();

    public int NearEnemyCount = 3;

    private bool UseFixedUpdate {
        get {
            return GameSpeedManager.Instance.SuperSpeed;
        }
    }

    /// <summary>
    /// AwarenessDistance 100 with falloff 1.2 gives 120.
    /// </summary>
    public float OuterAwarenessDistance {
        get {
            return AwarenessDistance * Mathf.Max(1.0f, AwarenessInverseFalloff);
        }
    }

    private float GetOuterFollowDistance(float distance)
    {
        return distance * Mathf.Max(1.0f, FollowInverseFalloff);
    }

    public float StrikingDistance {
        get {
            return CannonAimController.StrikingDistance;
        }
    }

    /// <summary>
    /// Target is dropped only beyond this; a striking distance of 100 with falloff 1.2 gives 120.
    /// </summary>
    public float OuterStrikingDistance {
        get {
            return StrikingDistance * Mathf.Max(1.0f, StrikingInverseFalloff );
        }
    }

    /// <summary>
    /// These component properties call GetComponent on every access; nothing is cached.
    /// </summary>
    private ITeamAssignment TeamAssignment
    {
        get {
            return gameObject.GetComponent<ITeamAssignment>();
        }
    }

    private ISteeringController SteeringController
    {
        get {
            return gameObject.GetComponent<ISteeringController>();
        }
    }

    private ICannonSteeringController CannonSteeringController
    {
        get {
            return gameObject.GetComponent<ICannonSteeringController>();
        }
    }

    private ICannonAimController CannonAimController
    {
        get {
            return gameObject.GetComponent<ICannonAimController>();
        }
    }

    private ICannonFireController CannonFireController
    {
        get {
            return gameObject.GetComponent<ICannonFireController>();
        }
    }

    /// <summary>
    /// Splits valid enemies at AwarenessDistance: up to six nearest at or within it go to
    /// NearEnemies, up to six nearest beyond it go to FarEnemies. Both arrays are sorted nearest
    /// first, which the target pickers depend on.
    /// </summary>
    private void DetectEnemies() {
        TargetManager targetManager = TargetManager.Instance;
        
        NearEnemies = targetManager.ValidTargets
            .Where((GameObject g) => {
                return IsValidTarget(g) &&
                        Vector3.Distance(g.transform.position, gameObject.transform.position) <= AwarenessDistance; })
            .OrderBy((GameObject g) => { return Vector3.Distance(g.transform.position, gameObject.transform.position); })
            .Take(6)
            .ToArray();
        FarEnemies = targetManager.ValidTargets
            .Where((GameObject g) => { return IsValidTarget(g) &&
                Vector3.Distance(g.transform.position, gameObject.transform.position) > AwarenessDistance; })
            .OrderBy((GameObject g) => { return Vector3.Distance(g.transform.position, gameObject.transform.position); })
            .Take(6)
            .ToArray();
        LastDetection = Time.time;
    }

    private void UpdateDetection() {
        // Strictly greater, so a scan runs only once more than DetectionFrequency (0.5 s by
        // default) has passed.
        if (Time.time - LastDetection > DetectionFrequency) {
            DetectEnemies();
        }
    }

    private bool IsValidTarget(GameObject target)
    {
        if (target == null) {
            return false;
        }
        ITeamAssignment teamAssignment = target.GetComponent<ITeamAssignment>();
        IDeathController deathController = target.GetComponent<IDeathController>();
        IUnitClass unitClass = target.GetComponent<IUnitClass>();
        // A target counts if it has no team or is an enemy, is alive or has no death controller,
        // and has a unit class other than LandMine; objects without IUnitClass never count.
        return  (teamAssignment == null || teamAssignment.IsEnemy(gameObject)) &&
                (deathController == null || !deathController.IsDead) &&
                unitClass != null &&
                unitClass.UnitType != UnitType.LandMine;
    }

    private void UpdateNoFollow() {
        ISteeringController steeringController = SteeringController;
        // A fixed point 500 units along the starting heading from the starting position,
        // independent of where the tank now is.
        Vector3 forwardPos = OriginalPosition + OriginalForward * 500;
        steeringController.SetTargetPosition(forwardPos);
    }

    private void UpdateFollowTarget(GameObject target, float followDistance)
    {
        ISteeringController steeringController = SteeringController;
        Vector3 myPosition = gameObject.transform.position;
        Vector3 hisPosition = target.transform.position;

        float targetDistance = Vector3.Distance(hisPosition, myPosition);
        // Hysteresis: with follow distance 50 the outer value is 60. Under 50 the tank always
        // stops. Between 50 and 60 it stops only when the steering controller is not already
        // driving to a position.
        if ((targetDistance < (GetOuterFollowDistance(followDistance)) &&
                !steeringController.UseTargetPosition) ||
            targetDistance < followDistance) {
            LastTargetPosition = new Vector3(0,0,0);
            steeringController.SetTargetSpeed(0);
            steeringController.SetConstantTurn(0);
        }
        else {
            Vector3 directionToTarget = (hisPosition - myPosition).normalized;
            // Aims 95% of followDistance short of the target so it arrives inside the stop radius:
            // at 100 units with follow distance 50 it moves 52.5 and ends 47.5 away.
            Vector3 newTargetPosition = myPosition + (directionToTarget * Mathf.Max(0,targetDistance - followDistance * 0.95f));
            steeringController.SetTargetPosition(newTargetPosition);
        }
    }

    private void UpdateChargeAtTarget(GameObject target)
    {
        ISteeringController steeringController = SteeringController;
        Vector3 myPosition = gameObject.transform.position;
        Vector3 hisPosition = target.transform.position;

        float targetDistance = Vector3.Distance(hisPosition, myPosition);
        // Within 30 units obstacle avoidance is switched off and the tank drives straight at the
        // target at speed 40; y is zeroed so the heading stays level whatever the height
        // difference.
        if (targetDistance < 30) {
            SetAvoidObstacles(false);
            Vector3 directionToTarget = (hisPosition - myPosition);
            directionToTarget.y = 0;
            directionToTarget.Normalize();
            steeringController.SetTargetDirection(directionToTarget);
            steeringController.SetTargetSpeed(40);
        }
        else {
            SetAvoidObstacles(true);
            // Farther out, a 5-unit follow distance keeps it closing in until the direct rush
            // takes over.
            UpdateFollowTarget(target, 5);
        }
    }

    private void UpdateCannonFireAtTarget(GameObject target)
    {
        ICannonSteeringController cannonSteeringController = CannonSteeringController;
        
        cannonSteeringController.SetTargetPosition(target.transform.position);
        // The cannon always tracks the target but fires only while IsTargetVisible is true.
        if (cannonSteeringController.IsTargetVisible(target)) {
            cannonSteeringController.SetFireMode(FireMode.ContinuoutFire);
        }
        else {
            cannonSteeringController.SetFireMode(FireMode.HoldFire);
        }
    }

    private void UpdateCannonFollowTarget(GameObject target)
    {
        ICannonSteeringController cannonSteeringController = CannonSteeringController;
        cannonSteeringController.SetTargetPosition(target.transform.position);
        cannonSteeringController.SetFireMode(FireMode.HoldFire);
    }

    private void UpdateCannonIdle() {
        ICannonSteeringController cannonSteeringController = CannonSteeringController;
        cannonSteeringController.SetLocalTargetDirection(new Vector3(0, 0, 1));
        cannonSteeringController.SetFireMode(FireMode.HoldFire);
    }

    private void UpdateAtEase() {
        UpdateNoFollow();
        UpdateCannonIdle();
    }

    /// <summary>
    /// Artillery and AntiTank enemies use their own fields whatever this tank is; other enemies are
    /// compared with this tank's class. For example, a medium tank facing a heavy gets
    /// HeavierTankStrategy. A medium tank facing a class other than the three tank types falls back
    /// to Follow.
    /// </summary>
    private TankStrategy GetUnitTypeStrategy(UnitType unitType) {
        TankStrategy strategy = TankStrategy.Follow;
        if (unitType == UnitType.Artillery) {
            strategy = ArtilleryStrategy;
        }
        else if (unitType == UnitType.AntiTank) {
            strategy = AntiTankStrategy;
        }
        else {
            // Requires this tank to carry an IUnitClass; it is read without a null check.
            IUnitClass myUnitClass = gameObject.GetComponent<IUnitClass>();
            if (myUnitClass.UnitType == UnitType.HeavyTank) {
                if (unitType == UnitType.HeavyTank) {
                    strategy = SameTankStrategy;
                }
                else {
                    strategy = LighterTankStrategy;
                }
            }
            else if (myUnitClass.UnitType == UnitType.MediumTank) {
                if (unitType == UnitType.HeavyTank) {
                    strategy = HeavierTankStrategy;
                }
                else if (unitType == UnitType.MediumTank) {
                    strategy = SameTankStrategy;
                }
                else if (unitType == UnitType.LightTank) {
                    strategy = LighterTankStrategy;
                }
            }
            else {
                // Any own class other than heavy or medium is handled like a light tank.
                if (unitType == UnitType.LightTank) {
                    strategy = SameTankStrategy;
                }
                else {
                    strategy = HeavierTankStrategy;
                }
            }
        }
        return strategy;
    }

    private UnitType GetDominantUnitType(GameObject[] enemyGroup)
    {
        // Counts enemies per unit class; [Heavy, Medium, Medium] yields MediumTank.
        Dictionary<UnitType, int> amounts = new Dictionary<UnitType, int>();
        foreach (GameObject enemy in enemyGroup) {
            IUnitClass unit = enemy.GetComponent<IUnitClass>();
            if (unit != null) {
                if (!amounts.ContainsKey(unit.UnitType)) {
                    amounts[unit.UnitType] = 0;
                }
                amounts[unit.UnitType]++;
            }
        }
        // An empty group, or one with no IUnitClass, yields LightTank; on a tie the class
        // enumerated first wins, since only a strictly larger count replaces it.
        UnitType currentMax = UnitType.LightTank;
        int currentCount = 0;
        foreach (KeyValuePair<UnitType, int> entry in amounts) {
            UnitType unitType = entry.Key;
            int amount = entry.Value;
            if (amount > currentCount) {
                currentMax = unitType;
                currentCount = amount;
            }
        }
        return currentMax;
    }

    /// <summary>
    /// The group's dominant class sets the strategy; if that gives Charge, the target's own class
    /// decides instead, with RandomWander turned into Follow. With default fields, a medium tank
    /// near mostly artillery gets Charge, but a heavy-tank target turns that into Follow.
    /// </summary>
    private TankStrategy GetTargetStrategy(GameObject target, GameObject[] enemyGroup) {
        UnitType unitType = GetDominantUnitType(enemyGroup);
        TankStrategy strategy = GetUnitTypeStrategy(unitType);
        if (strategy == TankStrategy.Charge) {
            IUnitClass unitClass = target.GetComponent<IUnitClass>();
            if (unitClass != null) {
                strategy = GetUnitTypeStrategy(unitClass.UnitType);
                if (strategy == TankStrategy.RandomWander) {
                    strategy = TankStrategy.Follow;
                }
            }
        }
        return strategy;
    }

    private Vector3 GetEnemyGroupCenter(GameObject[] enemyGroup) {
        Vector3 result;
        // An empty group centers on this tank itself, so GetEnemyGroupDirection falls back to a
        // random heading.
        if (enemyGroup.Length == 0) {
            result = gameObject.transform.position;
        }
        else {
            result = new Vector3(0,0,0);
            foreach (GameObject g in enemyGroup) {
                result += g.transform.position;
            }
            result /= enemyGroup.Length;
        }
        return result;
    }

    private Vector3 GetEnemyGroupDirection(Vector3 center) {
        Vector3 center_to_my_position = gameObject.transform.position - center;
        center_to_my_position.y = 0;
        // When the tank sits on the center the direction is undefined, so a random horizontal
        // vector is tried, then the tank's forward if that is near zero too.
        if (center_to_my_position.magnitude <= 0.01f) {
            center_to_my_position = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, UnityEngine.Random.Range(-1.0f, 1.0f));
            if (center_to_my_position.magnitude <= 0.01f) {
                center_to_my_position = gameObject.transform.forward;
            }
        }
        center_to_my_position.Normalize();
        return center_to_my_position;
    }

    private Vector3 GetSwirlDirection(Vector3 originalDirection)
    {
        float swirlAngle = UnityEngine.Random.Range(SwirlAngle * 0.8f, SwirlAngle * 1.2f);
        // Rotates about world up by the negative of a random angle between 48 and 72 degrees
        // (SwirlAngle 60 ±20%), so each pick lands at a slightly different point.
        return Quaternion.AngleAxis(-swirlAngle, Vector3.up) * originalDirection;
    }

    private Vector3 GetSwirlTargetPosition(GameObject[] group) {
        Vector3 center = GetEnemyGroupCenter(group);
        Vector3 center_to_my_position = GetEnemyGroupDirection(center);
        center_to_my_position.Normalize();
        Vector3 swirled = GetSwirlDirection(center_to_my_position);
        // Signed angle from the starting heading to the direction toward the group, negative when
        // the cross product points down.
        float angleFromOriginal = Vector3.Angle(OriginalForward, -center_to_my_position);
        Vector3 cross = Vector3.Cross(OriginalForward, -center_to_my_position);
        if (cross.y < 0)
            angleFromOriginal *= -1;
        if (SwirlOrbit < 0) {
            // The angle over 45 is clamped to ±1. With SwirlDistance 65, 45° or more gives 13,
            // 22.5° gives 39, 0° gives 65, and -45° or less gives 117.
            SwirlOrbit = SwirlDistance * (1 - 0.8f * Mathf.Max(-1, Mathf.Min(1, angleFromOriginal / 45)));
        }
        return center + swirled * SwirlOrbit;
    }

    private void UpdateRandomWander(GameObject[] group)
    {
        ISteeringController steeringController = SteeringController;
        bool updateTarget = false;
        Vector3 center = GetEnemyGroupCenter(group);
        // A new swirl point is picked in four cases: the tank is not steering to a position, it is
        // within 20 of its destination, the group center moved over 20 since the last pick, or the
        // steering destination drifted over 20 from the stored one. Otherwise the random point
        // would change every frame.
        if (!steeringController.UseTargetPosition) {
            updateTarget = true;
        }
        else {
            if (Vector3.Distance(steeringController.TargetPosition, gameObject.transform.position) < 20) {
                updateTarget = true;
            }
            else {
                if (RandomWanderCenter == null || Vector3.Distance(center, RandomWanderCenter.Value) > 20) {
                    updateTarget = true;
                }
                else {
                    if (RandomWanderTarget == null || Vector3.Distance(steeringController.TargetPosition, RandomWanderTarget.Value) > 20) {
                        updateTarget = true;
                    }
                }
            }
        }
        if (updateTarget) {
            RandomWanderCenter = center;
            RandomWanderTarget = GetSwirlTargetPosition(group);
            steeringController.SetTargetPosition(RandomWanderTarget.Value);
        }
    }

    private void SetAvoidObstacles(bool value)
    {
        // The component is optional; without it nothing changes.
        CollisionAvoidanceEnhancement enhancement = gameObject.GetComponent<CollisionAvoidanceEnhancement>();
        if (enhancement != null)
            enhancement.enabled = value;
    }

    private void UpdateEngaged() {
        if (Target != null) {
            // Update strategy
            if (Time.time - LastStrategyChoice > StrategyChoiceFrequency) {
                // UpdateBehaviourMode sets LastStrategyChoice to -1 whenever it changes Target.
                // Once Time.time passes 1, the 2-second interval then counts as elapsed and the
                // new target gets a strategy at once.
                CurrentStrategy = GetTargetStrategy(Target, NearEnemies);
                LastStrategyChoice = Time.time;
            }

            // Clearing the orbit makes the next RandomWander spell choose a fresh radius.
            if (CurrentStrategy != TankStrategy.RandomWander)
                SwirlOrbit = -1;

            // Charge switches avoidance by distance itself; every other strategy keeps it on.
            if (CurrentStrategy != TankStrategy.Charge)
                SetAvoidObstacles(true);

            // Any other strategy circles the nearby group.
            if (CurrentStrategy == TankStrategy.FarFollow)
                UpdateFollowTarget(Target, FarFollowDistance);
            else if (CurrentStrategy == TankStrategy.Follow)
                UpdateFollowTarget(Target, CloseFollowDistance);
            else if (CurrentStrategy == TankStrategy.Charge)
                UpdateChargeAtTarget(Target);
            else
                UpdateRandomWander(NearEnemies);
            UpdateCannonFireAtTarget(Target);
        }
        else if (SoftTarget != null) {
            // With only a soft target the tank shadows it at FarFollowDistance and tracks it with
            // the cannon without firing.
            UpdateFollowTarget(SoftTarget, FarFollowDistance);
            UpdateCannonFollowTarget(SoftTarget);
        }
        else {
            UpdateNoFollow();
            UpdateCannonIdle();
        }
    }

    private void UpdatePanic()
    {
        SteeringController.SetTargetSpeed(float.NegativeInfinity);
        SteeringController.SetConstantTurn(0);
    }

    private void UpdateBehaviour() {
        switch (BehaviourMode) {
        case BehaviourMode.AtEase:
            UpdateAtEase();
            break;
        case BehaviourMode.Engaged:
            UpdateEngaged();
            break;
        case BehaviourMode.Panic:
            UpdatePanic();
            break;
        }
    }

    /// <summary>
    /// Filtering overwrites NearEnemies until the next detection; null when no near enemy is still
    /// valid.
    /// </summary>
    public GameObject SelectNewTarget()
    {
        if (NearEnemies.Length == 0) {
            return null;
        }
        // Select only valid targets
        NearEnemies = NearEnemies.Where((GameObject g) => { return IsValidTarget(g); }).ToArray();
        
        if (NearEnemies.Length > 0) {
            // Next's upper bound is exclusive; with NearEnemyCount 3 the pick is index 0, 1 or 2 of
            // the nearest, and with a single enemy it is always index 0.
            int index = RandomGen.Next(0, System.Math.Min(NearEnemyCount, NearEnemies.Length));
            return NearEnemies[index];
        }
        return null;
    }

    /// <summary>
    /// Returns the nearest still-valid far enemy, or null, pruning FarEnemies in place.
    /// </summary>
    public GameObject SelectNewSoftTarget()
    {
        if (FarEnemies.Length == 0) {
            return null;
        }
        // Select only valid targets
        FarEnemies = FarEnemies.Where((GameObject g) => { return IsValidTarget(g); }).ToArray();

        if (FarEnemies.Length > 0) {
            return FarEnemies[0];
        }
        return null;
    }

    private void UpdateBehaviourMode() {
        // Targets that stop passing IsValidTarget or move beyond OuterStrikingDistance are
        // dropped, each resetting the strategy timer.
        if (Target != null && !IsValidTarget(Target)) {
            Target = null;
            LastStrategyChoice = -1;
        }

        if (Target != null && Vector3.Distance(Target.transform.position, gameObject.transform.position) > OuterStrikingDistance) {
            Target = null;
            LastStrategyChoice = -1;
        }
        if (SoftTarget != null && !IsValidTarget(SoftTarget)) {
            SoftTarget = null;
        }

        // Any near enemy switches the tank to Engaged; this class never sets AtEase again. The new
        // target also becomes SoftTarget. If it later leaves striking range and no near enemy is
        // left, it is still followed, without firing.
        if (Target == null && NearEnemies.Length > 0) {
            BehaviourMode = BehaviourMode.Engaged;
            Target = SelectNewTarget();
            LastStrategyChoice = -1;
            SoftTarget = Target;
        }
        // Far enemies are considered only once engaged, and a soft target already held is kept.
        if (BehaviourMode != BehaviourMode.AtEase && Target == null && SoftTarget == null && FarEnemies.Length > 0) {
            SoftTarget = SelectNewSoftTarget();
        }
    }

    /// <summary>
    /// Mode upkeep reads the freshly detected arrays, and behaviour acts on the target that upkeep
    /// settles.
    /// </summary>
    private void DoUpdate() {
        UpdateDetection();
        UpdateBehaviourMode();
        UpdateBehaviour();
    }

    void FixedUpdate () {
        // For a given SuperSpeed value, only one of FixedUpdate and Update runs DoUpdate.
        if (UseFixedUpdate) {
            DoUpdate();
        }
    }

    void Update () {
        if (!UseFixedUpdate) {
            DoUpdate();
        }
    }

    void Start () {
        // Backdating by a random part of DetectionFrequency gives each tank a different scan
        // phase.
        LastDetection = Time.time - UnityEngine.Random.Range(0, DetectionFrequency);
        OriginalForward = transform.forward;
        OriginalPosition = transform.position;
    }
}
