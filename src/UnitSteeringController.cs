/*
 * Steers a unit each frame in one of four modes: a fixed turn value, a target heading, a target
 * point, or a pathfinding route to that point. It also drives the throttle and brake toward a
 * target speed. DoUpdate runs in Update or FixedUpdate, as GameSpeedManager's SuperSpeed flag
 * decides, and skips dead or immobilized units. Position and path modes derive a heading and a
 * speed; UpdateTargetDirection turns the heading into a turn value, and UpdateConstantTurn maps
 * that value to a gearbox turn index. The public setters switch mode and release any claimed path,
 * and path requests return through OnPathComplete.
 */
using UnityEngine;
using Pathfinding;

public class UnitSteeringController : MonoBehaviour, ISteeringController, IDeathListener, IImmobilizeListener {
	public float TargetSpeed;

	public bool UseEnhancements = true;

	public float MaxTargetDivergence = 10.0f;
	private float TurnAcc;

	// Turn, positive -> right, negative -> left
	public float _ConstantTurn;
	public bool _UseTargetDirection;
	public bool _UseTargetPosition;
	public Vector3 _TargetDirection = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 _TargetPosition = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 IntermediateTargetPosition;
	public float PathDistance;

	public float MaxWayPointDistance = 15.0f;
	/// <summary>
	/// Caps how far along the straight line to the target each requested path segment reaches; see
	/// CalculateIntermediate.
	/// </summary>
	private float MaxIntermediateDistance = 70.0f;

	public float ThrottleAggression = 1.0f;
	public float BrakeAgression = 0.1f;
	public float TurnFalloff = 10.0f;
	/// <summary>
	/// Distance over which the target speed ramps from zero up to MaxSpeed as the unit nears its
	/// goal.
	/// </summary>
	private float DistanceFalloff = 10.0f;

	public bool UsePath;
	public Path Path;
	public int PathIndex;
	/// <summary>
	/// Set while a path request is out, so RecalculatePath sends no second request; OnPathComplete
	/// clears it.
	/// </summary>
	public bool PathCalculating;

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

	public float ConstantTurn {
		get {
			return _ConstantTurn;
		}
		private set {
			_ConstantTurn = value;
		}
	}

	public bool UseConstantTurn {
		get {
			return !UseTargetDirection && !UseTargetPosition;
		}
	}

	public bool UseTargetDirection {
		get {
			return _UseTargetDirection;
		}
		private set {
			_UseTargetDirection = value;
		}
	}

	public Vector3 TargetDirection {
		get {
			return _TargetDirection;
		}
		private set {
			_TargetDirection = value;
		}
	}

	public bool UseTargetPosition {
		get {
			return _UseTargetPosition;
		}
		private set {
			_UseTargetPosition = value;
		}
	}

	public Vector3 TargetPosition {
		get {
			return _TargetPosition;
		}
		private set {
			_TargetPosition = value;
		}
	}

	/// <summary>
	/// These component accessors call GetComponent on every use, so methods that read one several
	/// times store it in a local first.
	/// </summary>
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

	private IBrakeController BrakeController {
		get {
			return gameObject.GetComponent<IBrakeController>();
		}
	}

	private IGearboxController GearboxController {
		get {
			return gameObject.GetComponent<IGearboxController>();
		}
	}

	private Seeker Seeker {
		get {
			return gameObject.GetComponent<Seeker>();
		}
	}		

	public void SetTargetSpeed(float speed) {
		TargetSpeed = speed;

		// Setting a speed moves position and path modes to direction mode, because those modes
		// overwrite TargetSpeed every frame; TargetDirection keeps its last computed value.
		if(UseTargetPosition || UsePath) {
			UseTargetPosition = false;
			UseTargetDirection = true;

			Seeker.ReleaseClaimedPath();
			Path = null;
			UsePath = false;
		}
	}

	public void SetConstantTurn(float turn) {
		ConstantTurn = turn;

		UseTargetDirection = false;
		UseTargetPosition = false;

		Seeker.ReleaseClaimedPath();
		Path = null;
		UsePath = false;
	}
		
	public void SetTargetDirection(Vector3 direction) {
		ConstantTurn = 0.0f;
				
		// Flattened and normalized so only the horizontal heading counts; a purely vertical or
		// zero vector becomes zero.
		direction.y = 0.0f;
		direction.Normalize();
		TargetDirection = direction;
		
		UseTargetDirection = true;
		UseTargetPosition = false;

		Seeker.ReleaseClaimedPath();
		Path = null;
		UsePath = false;
	}

	public void OnPathComplete(Path path) {
		PathCalculating = false;
		Path = path;
		PathIndex = 0;
		
		// Skips the leading run of waypoints within MaxWayPointDistance and stops at the first one
		// beyond it: waypoints 5, 12 and 20 away give PathIndex 1, and a first waypoint 20 away
		// leaves it at 0.
		IVehicleController controller = VehicleController;
		for(int i = 0; i < Path.vectorPath.Count; ++i) {
			if(Vector3.Distance(Path.vectorPath[i], controller.Position) < MaxWayPointDistance) {
				PathIndex = i;
			} else {
				break;
			}
		}

		// PathDistance starts at the full route length, and UpdatePath subtracts segments as
		// waypoints are passed.
		PathDistance = Path.GetTotalLength();
	}

	public Vector3 CalculateIntermediate(Vector3 start, Vector3 end) {
		// Length is the 3D distance, but the step follows the flattened direction, so the result
		// keeps start's height: start (0,0,0) and end (100,20,0) give a length of about 102,
		// capped to 70, returning (70,0,0).
		float length = Vector3.Distance(start, end);
		Vector3 direction = end - start;
		direction.y = 0.0f;
		direction.Normalize();

		return start + Mathf.Min(length, MaxIntermediateDistance) * direction;
	}

	public void SetTargetPosition(Vector3 position) {
		// While already in position mode, a new point within MaxTargetDivergence of the current
		// target is ignored, so small jitter does not drop and re-request the path: moving the
		// target 4 units with the default 10 changes nothing.
		if(UseTargetPosition && Vector3.Distance(position, TargetPosition) < MaxTargetDivergence) {
			return;
		}

		ConstantTurn = 0.0f;
		TargetDirection = new Vector3(0.0f, 0.0f, 0.0f);
		TargetPosition = position;

		Seeker.ReleaseClaimedPath();
		Path = null;
		// UsePath is checked first in UpdateTurn, so UpdatePath steers from here; Path stays null
		// until the first request completes.
		UsePath = true;
		PathIndex = 0;
		
		UseTargetDirection = false;
		UseTargetPosition = true;
		
		PathDistance = 0.0f;
	}
	
	private void UpdateSpeed() {
		float speed = VehicleController.Speed;
		float enhancedTargetSpeed = GetEnhancedSpeed();

		// The 1.1 factor aims slightly above the target speed: a target of 20, a speed of 15 and
		// an aggression of 1 give 22 - 15 = 7, clamped to 1.
		float throttle = (enhancedTargetSpeed * 1.1f - speed) * ThrottleAggression;
		throttle = Mathf.Max(0.0f, Mathf.Min(1.0f, throttle));
		EngineController.SetThrottle(throttle);
		
		// The brake engages only above 1.1 times the target: a speed of 30, a target of 20 and the
		// default 0.1 give (30 - 22) * 0.1 = 0.8. While IsClutchUp is true, the brake stays 0.
		float brake = 0.0f;
		if(!GearboxController.IsClutchUp) {
			// When the clutch is down we cannot break.
			brake = (speed - enhancedTargetSpeed * 1.1f) * BrakeAgression;
			brake = Mathf.Max(0.0f, Mathf.Min(1.0f, brake));
		}
		BrakeController.SetBrake(brake);
	}

	private float GetEnhancedTurn() {
		if(!UseEnhancements) {
			return ConstantTurn;
		}
		
		float weight = 0.0f;
		float target = 0.0f;
		
		// If the summed weights exceed 1, the corrections become a weighted mean and ConstantTurn
		// drops out: weights 0.5 and 1.0 with corrections 0.2 and -0.4 give a weight of 1.5 and a
		// target of -0.3, so the result is -0.2.
		foreach(ISteeringEnhancement enhancement in gameObject.GetComponents<ISteeringEnhancement>()) {
			weight += enhancement.GetTurnCorrectionWeight();
			target += enhancement.GetTurnCorrectionWeight() * enhancement.GetTurnCorrection();
		}
		
		if(weight > 1.0f) {
			target /= weight;
			weight = 1.0f;
		}
		
		return ConstantTurn * (1.0f - weight) + target * weight;
	}

	private float GetEnhancedSpeed() {
		if(!UseEnhancements) {
			return TargetSpeed;
		}
		
		float weight = 0.0f;
		float target = 0.0f;
		
		// Same blending as GetEnhancedTurn, applied to TargetSpeed with each enhancement's speed
		// weight and correction.
		foreach(ISteeringEnhancement enhancement in gameObject.GetComponents<ISteeringEnhancement>()) {
			weight += enhancement.GetSpeedCorrectionWeight();
			target += enhancement.GetSpeedCorrectionWeight() * enhancement.GetSpeedCorrection();
		}
		
		if(weight > 1.0f) {
			target /= weight;
			weight = 1.0f;
		}
		
		return TargetSpeed * (1.0f - weight) + target * weight;
	}

	private void UpdateConstantTurn() {
		IGearboxController controller = GearboxController;
		
		float direction;
		int turn;
		// The -1..1 value scales by the gear's max turn index for right turns and by the negated
		// min index for left turns: 0.4 with max 3 rounds 1.2 to 1, and -0.5 with min -4 gives -2.
		// TurnAcc gathers what rounding discards, scaled by frame time.
		direction = GetEnhancedTurn();
		
		if(direction >= 0.0f) {
			turn = Mathf.RoundToInt(direction * controller.GetMaxTurnIndex(controller.CurrentGearIndex));
			TurnAcc += (direction - (float)turn / (float)controller.GetMaxTurnIndex(controller.CurrentGearIndex)) * TimeDelta;
		} else {
			turn = Mathf.RoundToInt(direction * -controller.GetMinTurnIndex(controller.CurrentGearIndex));
			TurnAcc += (direction - (float)turn / (float)(-controller.GetMinTurnIndex(controller.CurrentGearIndex))) * TimeDelta;
		}
		
		controller.SwitchTurn(turn);
	}

	public void OnImmobilized(bool value) {
		if(value) {
			Path = null;
			Seeker.ReleaseClaimedPath();
		}
	}

	public void OnDeath() {
		Path = null;
		Seeker.ReleaseClaimedPath();
	}

	private void UpdateTargetDirection() {
		IVehicleController vehicle = VehicleController;
		
		Vector3 direction = TargetDirection;
		direction.y = 0.0f;
		direction.Normalize();
		
		// The unsigned angle in degrees is divided by TurnFalloff, and the sign of the cross
		// product's y makes left turns negative: with the default 10, a target 5 degrees left
		// gives -0.5, and 10 degrees or more saturates at ±1.
		float angle = Vector3.Angle(vehicle.Direction, direction) / TurnFalloff;
		if(Vector3.Cross(vehicle.Direction, direction).y < 0.0f) {
			angle = -angle;
		}
		angle = Mathf.Max(-1.0f, Mathf.Min(1.0f, angle));

		ConstantTurn = angle;
		UpdateConstantTurn();
	}

	private void UpdateTargetPosition() {
		IVehicleController vehicle = VehicleController;
		
		// Stored flat but unnormalized; UpdateTargetDirection normalizes its own copy.
		Vector3 tempTargetDirection = TargetPosition - vehicle.Position;
		tempTargetDirection.y = 0.0f;

		TargetDirection = tempTargetDirection;
		
		// Speed ramps with distance over DistanceFalloff and drops to zero below 30% of it: 5
		// units away gives 0.5 times MaxSpeed, and 2 units away gives 0, so the unit stops near
		// the point.
		float weight = Mathf.Min((TargetPosition - vehicle.Position).magnitude / DistanceFalloff, 1.0f);
		if(weight < 0.3f) {
			weight = 0.0f;
		}
		TargetSpeed = weight * VehicleController.MaxSpeed;

		UpdateTargetDirection();
	}

	private bool HasPath {
		get {
			return Path != null && PathIndex < Path.vectorPath.Count;
		}
	}

	private void RecalculatePath() {
		if(PathCalculating) {
			return;
		}

		PathCalculating = true;
		
		IVehicleController controller = VehicleController;
		Path = null;
		Seeker.ReleaseClaimedPath();

		// Offset by half the velocity, so the route begins ahead of the moving unit.
		Vector3 start = controller.Position + controller.Velocity / 2.0f;
		IntermediateTargetPosition = CalculateIntermediate(start, TargetPosition);
		
		ABPath path = Seeker.GetNewPath(start, IntermediateTargetPosition);
		GameSpeedManager manager = GameSpeedManager.Instance;
		// Until OnPathComplete fires, Path is null and UpdatePath heads straight for
		// TargetPosition.
		manager.StartPath(Seeker, path, OnPathComplete);
	}

	private void UpdatePath() {
		IVehicleController controller = VehicleController;

		float endDistance = Vector3.Distance(controller.Position, TargetPosition);
		// Within 15 units of the final target, direct steering replaces the route, and PathIndex
		// moves to the last waypoint.
		if(endDistance < 15.0f) {
			UpdateTargetPosition();

			if(Path != null) {
				PathIndex = Path.vectorPath.Count - 1;
			} else {
				PathIndex = 0;
			}
			
			PathDistance = 0.0f;
			return;
		}

		// Are we at the end of the path? 
		if(Path == null || PathIndex >= Path.vectorPath.Count || PathIndex >= Path.path.Count) {
			// With no route or a used-up one, a new request goes out while the unit is more than
			// 15 units from either the target or the intermediate point.
			if(Vector3.Distance(TargetPosition, controller.Position) > 15.0f 
					|| Vector3.Distance(IntermediateTargetPosition, controller.Position) > 15.0f) {
				if(!PathCalculating) {
					RecalculatePath();
				}
			}
			UpdateTargetPosition();
			return;
		}
			
		// Are we close to the end? Go for the target
		if(Vector3.Distance(IntermediateTargetPosition, controller.Position) < 15.0f || PathIndex >= Path.vectorPath.Count - 2) {
			RecalculatePath();
			UpdateTargetPosition();
			return;
		}
			
		// Path nodes are not unwalkable
		if(!Path.path[PathIndex].Walkable 
				&& Vector3.Distance(Path.vectorPath[PathIndex], controller.Position) 
				> 6.0f) {
			// An unwalkable current node forces a new route only when its waypoint lies more than
			// 6 units away.
			RecalculatePath();
			UpdateTargetPosition();
			return;
		}
			
		// Is a path further ahead broken?
		for(int i = System.Math.Max(0, PathIndex + 1); i < Path.path.Count && i <= PathIndex + 3; ++i) {
			if(!Path.path[i].Walkable 
					|| (!Path.path[i].ContainsConnection(Path.path[i - 1]) 
						&& Vector3.Distance((Vector3)Path.path[i].position, controller.Position) 
							> 6.0f)) {
				RecalculatePath();
				UpdateTargetPosition();
				return;
			}
		}

		// Update Path Index
		int nextPathIndex;
		float curDistance = 0.0f;
		nextPathIndex = PathIndex;
		float firstDistance = Vector3.Distance(controller.Position, Path.vectorPath[PathIndex]);
		// Advances at most two waypoints per frame, to any within min(15, max(10, 1.5 times the
		// current waypoint distance)): 4 gives a radius of 10, 8 gives 12, and 12 or more gives
		// 15. Skipped segment lengths come off PathDistance.
		for(int i = nextPathIndex + 1; i < Path.vectorPath.Count && i < nextPathIndex + 3; ++i) {
			curDistance += Vector3.Distance(Path.vectorPath[i-1], Path.vectorPath[i]);

			if(Vector3.Distance(controller.Position, Path.vectorPath[i])
					< Mathf.Min(15.0f, 
						Mathf.Max(10.0f, firstDistance * 1.5f))) {
				PathIndex = i;
				PathDistance -= curDistance;
				curDistance = 0.0f;
			}
		}

		// Calculate target dir
		Vector3 targetPosition = Path.vectorPath[PathIndex];
		Vector3 dir = targetPosition - controller.Position;
		dir.y = 0.0f;
		dir.Normalize();
		TargetDirection = dir;

		// Calculate target speed
		float weight = Mathf.Min(Mathf.Max(PathDistance, endDistance) / DistanceFalloff, 1.0f);
			
		// endDistance is at least 15 here and DistanceFalloff is 10, so the weight is 1 and the
		// target speed equals MaxSpeed.
		TargetSpeed = weight * controller.MaxSpeed;

		UpdateTargetDirection();
	}
	
	private void UpdateTurn() {
		// UsePath comes first because SetTargetPosition sets both it and UseTargetPosition.
		if(UsePath) {
			UpdatePath();
		} else if(UseTargetPosition) {
			UpdateTargetPosition();
		} else if(UseTargetDirection) {
			UpdateTargetDirection();
		} else {
			UpdateConstantTurn();
		}
	}

	private IDeathController DeathController {
		get {
			return gameObject.GetComponent<IDeathController>();
		}
	}

	private IImmobilizable Immobilize {
		get {
			return gameObject.GetComponent<IImmobilizable>();
		}
	}

	private void DoUpdate() {
		if(DeathController.IsDead || Immobilize.IsImmobilized) {
			return;
		}
		
		// Turn runs before speed because position and path modes set the TargetSpeed that
		// UpdateSpeed reads in the same frame.
		UpdateTurn();
		UpdateSpeed();
	}

	private void FixedUpdate() {
		// Only one of FixedUpdate and Update runs DoUpdate per frame, chosen by SuperSpeed.
		if(UseFixedUpdate) {
			DoUpdate();
		}
	}

	private void Update() {
		if(!UseFixedUpdate) {
			DoUpdate();
		}
	}
}
