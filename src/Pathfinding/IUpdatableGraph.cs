using UnityEngine;

namespace Pathfinding {
	/** Handles dynamic updates to graphs using GraphUpdateObjects.
	 * \see Pathfinding.RecastGraph
	 * \see Pathfinding.GridGraph
	 * \see graphupdates
	 */
	public interface IUpdatableGraph {
		/** Update an area that has been changed.
		 * \see graphupdates
		 */
		void UpdateArea (GraphUpdateObject o);
		 
		/** Should perform any pre-processing required before updating nodes, such as allocating data structures.
		 * \see graphupdates
		 */
		void UpdateAreaInit (GraphUpdateObject o);
		 
		/** Returns if the graph can be updated in a separate thread.
		 * \see graphupdates
		 */	
		GraphUpdateThreading CanUpdateAsync (GraphUpdateObject o);
	}
}
