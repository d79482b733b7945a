using UnityEngine;

namespace Pathfinding.Util {
	/** Interface for objects that may be pooled.
	 * \see Pathfinding.Util.ObjectPool<T>
	 */
	public interface IAstarPooledObject {
		/** Called when an object is about to be put into the pool.
		 * This may be used to clear out temporary arrays which are not really needed for keeping a in pooled state.
		 */
		void OnEnterPool ();
	}
}
