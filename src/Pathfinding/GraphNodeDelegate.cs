/*
 * Delegate receiving a GraphNode, returning nothing.
 */
using UnityEngine;

namespace Pathfinding {
    public delegate void GraphNodeDelegate (GraphNode node);
}
