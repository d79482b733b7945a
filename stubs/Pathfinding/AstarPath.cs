// Replacement for the A* pathfinding library's AstarPath and grid graph: one grid of nodes around a
// centre, scanned with the engine's physics (a node is unwalkable where an obstacle collider overlaps
// it), searched with A* over walkable nodes, and updated through the game's IUpdatableGraph.
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public Vector3 center = Vector3.zero;
    public int width = 100;
    public int depth = 100;
    public float nodeSize = 1;
    public LayerMask obstacleMask;

    private GridGraph Graph;
    private readonly List<KeyValuePair<Path, OnPathDelegate>> Pending = new List<KeyValuePair<Path, OnPathDelegate>>();

    private GridGraph Grid
    {
        get
        {
            if (Graph == null)
            {
                Scan();
            }
            return Graph;
        }
    }

    private void Awake()
    {
        active = this;
    }

    private void Start()
    {
        if (Graph == null)
        {
            Scan();
        }
    }

    private void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }

    internal void Queue(Path p, OnPathDelegate callback)
    {
        Pending.Add(new KeyValuePair<Path, OnPathDelegate>(p, callback));
    }

    /// <summary>Searches the queued paths and hands each back to its callback.</summary>
    private void Update()
    {
        // Unlike the library, which can search on worker threads within a per-frame time budget,
        // every queued path is searched here at once during the next Update on the main thread. A
        // callback therefore never runs inside Seeker.StartPath while an AstarPath is active.
        List<KeyValuePair<Path, OnPathDelegate>> queued = new List<KeyValuePair<Path, OnPathDelegate>>(Pending);
        Pending.Clear();
        foreach (KeyValuePair<Path, OnPathDelegate> request in queued)
        {
            FindPath(request.Key);
            if (request.Value != null)
            {
                request.Value(request.Key);
            }
        }
    }

    private void Scan()
    {
        Graph = new GridGraph(this);
    }

    /// <summary>
    /// The library queues graph updates and applies them later. Here the update is applied at once,
    /// before this method returns.
    /// </summary>
    public void UpdateGraphs(GraphUpdateObject ob)
    {
        IUpdatableGraph updatable = Grid;
        updatable.UpdateAreaInit(ob);
        updatable.UpdateArea(ob);
    }

    private void FindPath(Path p)
    {
        ABPath ab = p as ABPath;
        GridGraph g = Grid;
        GraphNode start = g.GetNearest(ab.startPoint);
        GraphNode end = g.GetNearest(ab.endPoint);
        if (start == null || end == null)
        {
            // No walkable node near the start or the end.
            p.Fail();
        }
        else if (!g.Search(start, end, p))
        {
            // No route from the start to the end.
            p.Fail();
        }
        else
        {
            p.CompleteState = PathCompleteState.Complete;
        }
    }
}

namespace Pathfinding
{
    internal class GridGraph : NavGraph, IUpdatableGraph
    {
        /// <summary>How high above a node an obstacle still blocks it.</summary>
        private const float CollisionHeight = 2;
        private readonly AstarPath Owner;
        private readonly GraphNode[,] Nodes;

        internal GridGraph(AstarPath owner)
        {
            Owner = owner;
            Nodes = new GraphNode[owner.width, owner.depth];
            for (int x = 0; x < owner.width; x++)
            {
                for (int z = 0; z < owner.depth; z++)
                {
                    GraphNode node = new GraphNode(this, x, z);
                    node.position = (Int3)NodePosition(x, z);
                    node.Walkable = true;
                    Nodes[x, z] = node;
                }
            }
            Rescan(AllNodes);
        }

        private IEnumerable<GraphNode> AllNodes { get { return Nodes.Cast<GraphNode>(); } }

        private Vector3 NodePosition(int x, int z)
        {
            Vector3 p = Owner.center + new Vector3((x - Owner.width / 2.0f + 0.5f) * Owner.nodeSize, 0, (z - Owner.depth / 2.0f + 0.5f) * Owner.nodeSize);
            Terrain terrain = Terrain.activeTerrain;
            p.y = terrain == null ? Owner.center.y : terrain.SampleHeight(p) + terrain.transform.position.y;
            return p;
        }

        /// <summary>Marks the nodes walkable unless an obstacle collider comes within half a node of them.</summary>
        private void Rescan(IEnumerable<GraphNode> nodes)
        {
            List<GraphNode> list = nodes.ToList();
            if (list.Count == 0)
            {
                return;
            }
            Bounds area = new Bounds((Vector3)list[0].position, Vector3.zero);
            foreach (GraphNode node in list)
            {
                area.Encapsulate((Vector3)node.position);
            }
            float radius = Owner.nodeSize / 2;
            // Obstacles count by their axis-aligned bounds boxes up to a fixed height above the
            // node. The library's grid graph instead tests a collision shape against each
            // collider.
            Collider[] obstacles = Physics.OverlapSphere(area.center, area.extents.magnitude + radius + CollisionHeight, Owner.obstacleMask, QueryTriggerInteraction.Ignore);
            List<Bounds> boxes = obstacles.Select(c => c.bounds).ToList();
            foreach (GraphNode node in list)
            {
                Vector3 p = (Vector3)node.position;
                node.Walkable = !boxes.Any(b => b.max.y >= p.y && b.min.y <= p.y + CollisionHeight
                    && new Vector2(Mathf.Max(0, Mathf.Max(b.min.x - p.x, p.x - b.max.x)), Mathf.Max(0, Mathf.Max(b.min.z - p.z, p.z - b.max.z))).magnitude < radius);
            }
        }

        private IEnumerable<GraphNode> NodesIn(Bounds bounds)
        {
            return AllNodes.Where(n =>
            {
                Vector3 p = (Vector3)n.position;
                return p.x >= bounds.min.x && p.x <= bounds.max.x && p.z >= bounds.min.z && p.z <= bounds.max.z;
            });
        }

        internal override GraphNode GetNearest(Vector3 position)
        {
            return AllNodes.Where(n => n.Walkable).OrderBy(n => (((Vector3)n.position) - position).sqrMagnitude).FirstOrDefault();
        }

        internal List<GraphNode> Neighbours(GraphNode node)
        {
            List<GraphNode> result = new List<GraphNode>();
            if (!node.Walkable)
            {
                return result;
            }
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dz = -1; dz <= 1; dz++)
                {
                    bool diagonal = dx != 0 && dz != 0;
                    if (dx == 0 && dz == 0)
                    {
                        continue;
                    }
                    GraphNode other = At(node.X + dx, node.Z + dz);
                    // A diagonal step may not cut the corner of an unwalkable node.
                    if (other == null || !other.Walkable || (diagonal && !(Walkable(node.X + dx, node.Z) && Walkable(node.X, node.Z + dz))))
                    {
                        continue;
                    }
                    result.Add(other);
                }
            }
            return result;
        }

        private GraphNode At(int x, int z)
        {
            return x < 0 || z < 0 || x >= Owner.width || z >= Owner.depth ? null : Nodes[x, z];
        }

        private bool Walkable(int x, int z)
        {
            GraphNode n = At(x, z);
            return n != null && n.Walkable;
        }

        /// <summary>The straight-line distance, which never overestimates a route.</summary>
        private static float Estimate(GraphNode a, GraphNode b)
        {
            return Vector3.Distance((Vector3)a.position, (Vector3)b.position);
        }

        /// <summary>A* from start to end; fills the path's nodes and points.</summary>
        internal bool Search(GraphNode start, GraphNode end, Path p)
        {
            Dictionary<GraphNode, float> cost = new Dictionary<GraphNode, float>();
            Dictionary<GraphNode, GraphNode> from = new Dictionary<GraphNode, GraphNode>();
            HashSet<GraphNode> closed = new HashSet<GraphNode>();
            PriorityQueue<GraphNode, float> open = new PriorityQueue<GraphNode, float>();
            cost[start] = 0;
            open.Enqueue(start, Estimate(start, end));
            while (open.Count > 0)
            {
                GraphNode current = open.Dequeue();
                if (current == end)
                {
                    List<GraphNode> nodes = new List<GraphNode>();
                    for (GraphNode n = end; n != null; n = from.ContainsKey(n) ? from[n] : null)
                    {
                        nodes.Add(n);
                    }
                    nodes.Reverse();
                    p.path = nodes;
                    p.vectorPath = nodes.Select(n => (Vector3)n.position).ToList();
                    return true;
                }
                if (!closed.Add(current))
                {
                    continue;
                }
                foreach (GraphNode next in Neighbours(current))
                {
                    float g = cost[current] + Vector3.Distance((Vector3)current.position, (Vector3)next.position);
                    float known;
                    if (!closed.Contains(next) && (!cost.TryGetValue(next, out known) || g < known))
                    {
                        cost[next] = g;
                        from[next] = current;
                        open.Enqueue(next, g + Estimate(next, end));
                    }
                }
            }
            return false;
        }

        public GraphUpdateThreading CanUpdateAsync(GraphUpdateObject o)
        {
            return GraphUpdateThreading.UnityThread;
        }

        public void UpdateAreaInit(GraphUpdateObject o)
        {
        }

        /// <summary>
        /// updateErosion is never read here, so no erosion is recomputed after a change, unlike in
        /// the library's grid graph.
        /// </summary>
        public void UpdateArea(GraphUpdateObject o)
        {
            List<GraphNode> nodes = NodesIn(o.bounds).ToList();
            if (o.trackChangedNodes)
            {
                foreach (GraphNode node in nodes)
                {
                    o.Backup.Add(new KeyValuePair<GraphNode, bool>(node, node.Walkable));
                }
            }
            if (o.updatePhysics)
            {
                Rescan(nodes);
            }
            if (o.modifyWalkability)
            {
                foreach (GraphNode node in nodes)
                {
                    node.Walkable = o.setWalkability;
                }
            }
        }
    }
}
