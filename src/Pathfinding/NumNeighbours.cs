using UnityEngine;

namespace Pathfinding {
	/** Number of neighbours for a single grid node.
	 * Either four, six or eight.
	 */
	public enum NumNeighbours {
		/// <summary>
		/// The numeric values do not follow the neighbour count: Six is 2 and comes after Eight.
		/// </summary>
		Four,
		Eight,
		Six
	}
}
