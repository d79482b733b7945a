/*
 * Four Linecast overloads between two points, adding in turn a node hint, hit info output and a
 * node trace list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
	/** Interface for something that supports raycast hits.
	 * \see Pathfinding.RaycastGraph
	 */
	public interface IRaycastableGraph {
		bool Linecast (Vector3 start, Vector3 end);
		bool Linecast (Vector3 start, Vector3 end, GraphNode hint);
		bool Linecast (Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit);
		bool Linecast (Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit, List<GraphNode> trace);
	}
}
