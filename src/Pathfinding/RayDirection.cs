/*
 * Ray directions: up, down or both.
 */
using UnityEngine;

namespace Pathfinding {
    public	enum RayDirection {
			Up,
			Down,
			Both
		}
}
