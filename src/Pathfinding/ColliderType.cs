/*
 * Collider shapes: sphere, capsule or ray.
 */
using UnityEngine;

namespace Pathfinding {
    public	enum ColliderType {
			Sphere,
			Capsule,
			Ray
		}
}
