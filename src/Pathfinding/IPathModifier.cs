using UnityEngine;

namespace Pathfinding {
	/** Interface for path modifiers.
	 * A path modifier is a script which sits on the same object as a Seeker component and
	 * runs as a post-processing step after the path has been calculated
	 * 
	 * \see Seeker::postProcessPath
	 */
	public interface IPathModifier {
		/** Should return the exact same value during the whole life of the component.
		 * The Seeker component will calculate this value once and reuse it.
		 * The order at which the path modifiers are executed is determined by this value.
		 */
		int Order { get; }

		/** Called before the Apply function. Can be used to initialize variables.
		 * \see Seeker::RegisterModifier
		 */
		void PreProcess (Path p);
		/** Called after a path has been calculated, right before it is returned.
		 * Vectors in the path are in world space.
		 * \see Seeker::RegisterModifier
		 */
		void Apply (Path p);
	}
}
