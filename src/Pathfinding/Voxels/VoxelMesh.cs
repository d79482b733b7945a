using UnityEngine;

namespace Pathfinding.Voxels {
	/** Mesh structure as used by the Pathfinding.Voxels namespace.
	 * \ingroup npgs
	 */
	public struct VoxelMesh {
		/// <summary>
		/// Plain struct, so copies share the same verts and tris arrays.
		/// </summary>
		public Int3[] verts;

		public int[] tris;
	}
}
