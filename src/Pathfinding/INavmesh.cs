using UnityEngine;

namespace Pathfinding {
	/** Interface for navmesh based graphs.
	 */
	public interface INavmesh {

		/** Calls a delegate with all nodes in the navmesh.
		 */
		void GetNodes (GraphNodeDelegateCancelable del);
	}
}
