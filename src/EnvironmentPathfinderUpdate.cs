/*
 * Delay seconds after Start, updates the A* graph nodes around the object's collider, setting them
 * walkable and applying erosion without a physics rescan. Nothing happens if no AstarPath is
 * active at that moment.
 */
using UnityEngine;
using System.Collections;

public class EnvironmentPathfinderUpdate : MonoBehaviour {
	
	public Pathfinding.GraphUpdateObject GUO;
	public Vector3 Margin;
	
	public float Delay = 1.0f;
	
	private void StartPathFinding() {
		if (AstarPath.active == null) {
			return ;
		}
		
		GUO = new Pathfinding.GraphUpdateObject();
		GUO.modifyWalkability = true;
        GUO.setWalkability    = true;
        GUO.updatePhysics     = false;
        GUO.updateErosion     = true;
			
		// The box is moved to height 1.2 and given a half-height of 2, and its extents grow by
		// twice Margin. Extents (1, 0.5, 1) with Margin (0.5, 0, 0.5) become (2, 2, 2), since the
		// y part is then overwritten.
		GUO.bounds = gameObject.GetComponent<Collider>().bounds;
		var center = GUO.bounds.center;
		center.y = 1.2f;
		GUO.bounds.center = center;
		var extents = GUO.bounds.extents;
		extents += Margin * 2.0f;
		extents.y = 2.0f;
		GUO.bounds.extents = extents;
		
		AstarPath.active.UpdateGraphs(GUO);
	}
	
	private IEnumerator UpdatePathFindingDelay() {
		yield return new WaitForSeconds(Delay);
		StartPathFinding();
	}
		
	// MAIN
	private void Start () {
		StartCoroutine(UpdatePathFindingDelay());
	}
}
