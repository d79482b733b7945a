using UnityEngine;

namespace Pathfinding.Voxels {
	/** Voxel representation of a contour (outline of a region).
	 * \ingroup npgs
	 */
	public struct VoxelContour {
		/// <summary>
		/// Plain struct, so copies share the same verts and rverts arrays.
		/// </summary>
		public int nverts;

		public int[] verts;

		public int[] rverts;

		public int reg;

		public int area;
	}
}
