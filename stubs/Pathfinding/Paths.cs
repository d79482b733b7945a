// Replacement for the A* pathfinding library's paths, nodes and graph updates: a small working grid
// graph written from this game's callers (see AstarPath.cs and Seeker.cs).
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>A position in millimetres.</summary>
    public struct Int3
    {
        public const int Precision = 1000;
        public int x;
        public int y;
        public int z;

        public Int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static explicit operator Vector3(Int3 p)
        {
            return new Vector3(p.x / (float)Precision, p.y / (float)Precision, p.z / (float)Precision);
        }

        public static explicit operator Int3(Vector3 p)
        {
            return new Int3(Mathf.RoundToInt(p.x * Precision), Mathf.RoundToInt(p.y * Precision), Mathf.RoundToInt(p.z * Precision));
        }
    }

    public struct Progress { }

    public struct GraphHitInfo { }

    /// <summary>One cell of the grid.</summary>
    public class GraphNode
    {
        public Int3 position;
        public bool Walkable;
        internal readonly GridGraph Graph;
        internal readonly int X;
        internal readonly int Z;

        internal GraphNode(GridGraph graph, int x, int z)
        {
            Graph = graph;
            X = x;
            Z = z;
        }

        /// <summary>True when a path may step from this node straight to the other.</summary>
        public bool ContainsConnection(GraphNode node)
        {
            return Graph.Neighbours(this).Contains(node);
        }
    }

    public abstract class NavGraph
    {
        internal abstract GraphNode GetNearest(Vector3 position);
    }

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public List<GraphNode> path = new List<GraphNode>();
        public PathCompleteState CompleteState = PathCompleteState.NotCalculated;

        public float GetTotalLength()
        {
            float length = 0;
            for (int i = 1; i < vectorPath.Count; i++)
            {
                length += Vector3.Distance(vectorPath[i - 1], vectorPath[i]);
            }
            return length;
        }

        /// <summary>Empties the path and marks it as an error.</summary>
        internal void Fail()
        {
            vectorPath.Clear();
            path.Clear();
            CompleteState = PathCompleteState.Error;
        }
    }

    /// <summary>A path from one point to another.</summary>
    public class ABPath : Path
    {
        public Vector3 startPoint;
        public Vector3 endPoint;

        public static ABPath Construct(Vector3 start, Vector3 end)
        {
            ABPath p = new ABPath();
            p.startPoint = start;
            p.endPoint = end;
            return p;
        }
    }

    /// <summary>An area of the graph to change: set walkability, rescan, and keep a backup to revert.</summary>
    public class GraphUpdateObject
    {
        public Bounds bounds;
        public bool modifyWalkability;
        public bool setWalkability;
        public bool updatePhysics = true;
        public bool updateErosion = true;
        public bool trackChangedNodes;
        internal readonly List<KeyValuePair<GraphNode, bool>> Backup = new List<KeyValuePair<GraphNode, bool>>();

        /// <summary>Puts back the walkability of every node this update changed.</summary>
        public void RevertFromBackup()
        {
            for (int i = Backup.Count - 1; i >= 0; i--)
            {
                Backup[i].Key.Walkable = Backup[i].Value;
            }
            Backup.Clear();
        }
    }
}
