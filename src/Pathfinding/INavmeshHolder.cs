using UnityEngine;

namespace Pathfinding {
	/** Base interface for navmesh based graphs.
	 */
	public interface INavmeshHolder {
		/** Returns the vertex with the given index */
		Int3 GetVertex (int i);

		/** Returns the index of the vertex in the vertex array */
		int GetVertexArrayIndex (int index);

		/** Gets the x and z tile coordinates for a tile index */
		void GetTileCoordinates (int tileIndex, out int x, out int z);
	}
}
