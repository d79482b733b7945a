/*
 * Delegate receiving a GraphNode and returning a bool.
 */
using UnityEngine;

namespace Pathfinding {
    public delegate bool GraphNodeDelegateCancelable (GraphNode node);
}
