using UnityEngine;

namespace Pathfinding.RVO {
    /** 2D line */
	public struct Line {
		/// <summary>
		/// Any point on the line, which together with dir defines it.
		/// </summary>
		public Vector2 point;
		/** Normalized */
		public Vector2 dir;
	}
}
