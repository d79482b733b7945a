/*
 * Keeps a unit's footprint in the A* graph in step with its movement. Each tick it smooths the
 * unit's forward speed, then decides whether to revert the previous GraphUpdateObject and issue a
 * new one over the collider bounds. A fast, mobile unit gets an update that sets its nodes
 * walkable. A slow or immobilized unit gets a physics update instead, reissued when it moves
 * MinUpdateDistance or turns MinUpdateAngle. Nothing runs without an active AstarPath.
 */
using UnityEngine;

public class UnitPathfinderUpdate : MonoBehaviour, IImmobilizeListener {
	
	public float MinUpdateDistance = 3.0f;
	public float MinUpdateAngle = 30.0f;
	/// <summary>
	/// Smoothed forward speed, in km/h because velocity is multiplied by 3.6. It starts at 100, so
	/// the unit begins in the walkable branch.
	/// </summary>
	public float Speed = 100.0f;
	
	private bool IsImmobilized;
    public Vector3 LastUpdatePosition;
	public Vector3 LastUpdateDirection;
	public Pathfinding.GraphUpdateObject GUO;
	
	void IImmobilizeListener.OnImmobilized (bool value)
	{
		if (value) {
			IsImmobilized = true;
		}
	}
	
	
	private bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }
	private float TimeDelta { get { return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; } }
	
	private IVehicleController VehicleController { get { return gameObject.GetComponent<IVehicleController>(); } }
	
	private void UpdatePathFinding()
	{
		if (AstarPath.active == null) {
			return ;
		}
		
		var controller = VehicleController;
		
		// Objects not on the "Unit" layer always take the walkable branch.
		var needUpdate = (Speed > 3.0f && !IsImmobilized) || !(gameObject.layer == LayerMask.NameToLayer("Unit"));
		
		// needCleanup tells whether the current update is the walkable kind; with no update yet it
		// falls back to needUpdate.
		var needCleanup = needUpdate;
		if (GUO != null) {
			needCleanup = GUO.modifyWalkability;
		}
		// A new update is issued when a slow unit speeds up, when a slowed unit still has a
		// walkable update, when a slow unit moved or turned past its thresholds, or when none
		// exists yet. A fast unit that already has a walkable update is left alone.
		if ((needUpdate && !needCleanup) || (!needUpdate && (needCleanup || 
				Vector3.Distance(controller.Position, LastUpdatePosition) >= MinUpdateDistance ||
			 	Vector3.Angle(controller.Direction, LastUpdateDirection) >= MinUpdateAngle)
			 || GUO == null)) {
				
			if (GUO != null) {
				// Undoes the node changes recorded by trackChangedNodes before the new update is
				// applied.
				GUO.RevertFromBackup();
			}
			
			GUO = new Pathfinding.GraphUpdateObject();
			if (needUpdate) {
				GUO.modifyWalkability = true;
		        GUO.setWalkability    = true;
		        GUO.updatePhysics     = false;

			} else {
				GUO.modifyWalkability = false;
		        GUO.updatePhysics     = true;
			}
		
			GUO.bounds = gameObject.GetComponent<Collider>().bounds;
			GUO.trackChangedNodes = true;
			
			AstarPath.active.UpdateGraphs(GUO);
			
	        LastUpdatePosition = controller.Position;
			LastUpdateDirection = controller.Direction;
		}
	}
	
	private void UpdateSpeed() {
		var rigidbody = gameObject.GetComponent<Rigidbody>();
		// 5 m/s along forward reads 18. At dt 0.02 the smoothed value moves 2% of the way toward
		// it per tick.
		var curSpeed = Vector3.Dot(rigidbody.velocity, gameObject.transform.forward) * 3.6f;
		Speed = Speed * (1 - TimeDelta) + curSpeed * TimeDelta;
	}
	
	private void DoUpdate() {
		UpdateSpeed();
		UpdatePathFinding();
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
}
