/*
 * Steers a vehicle away from obstacles ahead by sweeping a sphere forward and turning the stored
 * hit into a turn sign and weight for the steering system. A sweep runs at most once per
 * DetectionFrequency seconds, either as a single SphereCast or as a SphereCastAll sorted by
 * distance, and it leaves its result in LastHitResult and LastHit. UpdateAvoidance runs every tick
 * on that stored result: it decays the weights and raises them again while a hit is present. Hit
 * objects that carry a TerrainTreeController are told about the contact. The work runs in
 * FixedUpdate under super speed and in Update otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CollisionAvoidanceEnhancement : MonoBehaviour, ISteeringEnhancement {
	public float DetectionRadius = 2.0f;
	public float AvoidDistance = 1.0f;
	/// <summary>
	/// Time of the last sweep. Start backdates it by a random part of DetectionFrequency so that
	/// many units do not all sweep on the same frame.
	/// </summary>
	public float LastDetection = -1.0f;
	public float DetectionFrequency = 0.1f;
	public float ObstacleTurn;
	public float ObstacleTurnWeight;
	public float ObstacleSpeed;
	public float ObstacleSpeedWeight;
	public LayerMask CollisionLayerMask;
	public Vector3 CollisionAnchor = new Vector3(0, 0, 0);
	public bool LastHitResult;
	public RaycastHit LastHit;
	public float MaxAvoidDistance = 10.0f;
	public bool UseAllCast = false;
	
	private bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }
	private float TimeDelta { get { return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; } }
	
	private IVehicleController VehicleController { get { return gameObject.GetComponent<IVehicleController>(); } }
	
	public float GetSpeedCorrectionWeight() {
		return 0;
	}
	
	public float GetSpeedCorrection() {
		return 2.0f;
	}
	
	public float GetTurnCorrection() {
		return ObstacleTurn;
	}
	
	public float GetTurnCorrectionWeight() {
		return ObstacleTurnWeight;
	}
	
	private void DetectObstacleSingleCast() {
		var distance = MaxAvoidDistance;
		var direction = new Vector3(gameObject.transform.forward.x, 0.0f, gameObject.transform.forward.z).normalized;
		var startPoint = gameObject.transform.TransformPoint(CollisionAnchor);
		var radius = DetectionRadius + AvoidDistance;
		// The sweep radius is DetectionRadius plus AvoidDistance, 2 + 1 = 3 with the defaults. It
		// is cast along the forward direction with its vertical part removed, up to
		// MaxAvoidDistance, and it ignores triggers.
		LastHitResult = Physics.SphereCast(startPoint, radius, direction, out LastHit, distance, CollisionLayerMask, QueryTriggerInteraction.Ignore);
		if (LastHitResult) {
			var gameObj = LastHit.collider.gameObject;
			var terrainTree = gameObj.GetComponent<TerrainTreeController>();
			if (terrainTree != null) {
				terrainTree.OnTerrainCollision(gameObject, LastHit.point);
			}			
			
			// A hit on an object tagged "Tree" is not kept as an obstacle for turning, although
			// its TerrainTreeController was already notified.
			if (LastHit.collider.gameObject.tag == "Tree")
				LastHitResult = false;
		}
		LastDetection = Time.time;
	}
	
	/// <summary>
	/// Orders hits by straight-line distance from the sweep start to the hit point, nearest first.
	/// </summary>
	private class RaycastHitComparer : IComparer<RaycastHit> {
		private Vector3 StartPoint;
		public RaycastHitComparer(Vector3 startPoint) {
			StartPoint = startPoint;
		}

		public int Compare (RaycastHit x, RaycastHit y)
		{
			var xdist = Vector3.Distance(StartPoint, x.point);
			var ydist = Vector3.Distance(StartPoint, y.point);
			return xdist < ydist ? -1 : (xdist > ydist ? 1 : 0);
		}
	}
	
	private void DetectObstacleAllCast() {
		var distance = MaxAvoidDistance;
		var direction = new Vector3(gameObject.transform.forward.x, 0.0f, gameObject.transform.forward.z).normalized;
		var startPoint = gameObject.transform.TransformPoint(CollisionAnchor);
		var radius = DetectionRadius + AvoidDistance;
		var results = Physics.SphereCastAll(startPoint, radius, direction, distance, CollisionLayerMask, QueryTriggerInteraction.Ignore);
		// Drops hits with near-zero distance, which SphereCastAll reports for colliders that
		// already overlap the sphere where it starts.
		results = results.Where(h => {
			return h.distance > 0.001f;
		}).ToArray();
		LastHitResult = results.Length > 0;
		if (LastHitResult) {
			var comparer = new RaycastHitComparer(startPoint);
			System.Array.Sort(results, comparer);
			// The nearest remaining hit drives avoidance. Unlike the single cast, tree hits are
			// kept here, and every hit in the list is reported to its TerrainTreeController.
			LastHit = results[0];
			foreach(var res in results) {
				var gameObj = res.collider.gameObject;
				var terrainTree = gameObj.GetComponent<TerrainTreeController>();
				if (terrainTree != null) {
					terrainTree.OnTerrainCollision(gameObject, res.point);
				}
			}
		}
		LastDetection = Time.time;
	}
	
	private void DetectObstacle() {
		if (UseAllCast) {
			DetectObstacleAllCast();
		} 
		else {
			DetectObstacleSingleCast();
		}
	}
	
	private void UpdateAvoidance() {
		var startPoint = gameObject.transform.TransformPoint(CollisionAnchor);
		var direction = new Vector3(gameObject.transform.forward.x, 0.0f, gameObject.transform.forward.z).normalized;
		// Both weights decay each tick by the factor 1 - 2*dt. At dt 0.02 that is 0.96 per tick,
		// so without new hits they fade toward zero.
		ObstacleTurnWeight *= (1.0f - TimeDelta*2);
		ObstacleSpeedWeight *= (1.0f - TimeDelta*2);
		if (LastHitResult) {
			var targetDir = LastHit.point - startPoint;
			targetDir.y = 0;
			targetDir.Normalize();
			
			// Angle from the heading to the hit point in the horizontal plane. In Unity's
			// left-handed axes the cross product's y is positive when the hit lies to the right,
			// and the angle is then kept positive.
			var turnAngle = Vector3.Angle(direction, targetDir);
			var turnCross = Vector3.Cross(direction, targetDir).y;
			if (turnCross < 0) {
				turnAngle *= -1;
			}
			
			// A hit more than 80 degrees off the heading adds no turn weight. Otherwise the weight
			// moves toward 4 at rate dt and is clamped to 0..1: at dt 0.02, a weight of 0.5 after
			// this tick's decay becomes 4*0.02 + 0.5*0.98 = 0.57.
			var turnWeight = Mathf.Abs(turnAngle) > 80 ? 0 : 4;
			ObstacleTurnWeight = turnWeight * TimeDelta + ObstacleTurnWeight * (1.0f - TimeDelta);
			ObstacleTurnWeight = Mathf.Max(0,Mathf.Min(ObstacleTurnWeight, 1.0f));
			// -1 when the hit is on the right, +1 when it is on the left or dead ahead.
			ObstacleTurn = turnAngle > 0 ? -1 : 1;
			
			// Because both vectors are unit length, |cross y| is the sine of the angle between
			// them. The speed weight therefore grows only when the hit is within about 17 degrees
			// of straight ahead or straight behind.
			var speedWeight = Mathf.Abs(turnCross) < 0.3f ? 4 : 0;
			ObstacleSpeedWeight = speedWeight * TimeDelta + ObstacleSpeedWeight * (1.0f - TimeDelta);
			ObstacleSpeedWeight = Mathf.Min(ObstacleSpeedWeight, 1.0f);
		}
	}
	
	private void UpdateDetection() {
		// Sweeps only when more than DetectionFrequency seconds have passed. Between sweeps,
		// avoidance keeps using the stored hit.
		if (Time.time - LastDetection > DetectionFrequency) {
			DetectObstacle();
		}
	}
	
	private void DoUpdate() {
		UpdateDetection();
		UpdateAvoidance();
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
		LastDetection = Time.time - Random.Range(0, DetectionFrequency);
	}
}
