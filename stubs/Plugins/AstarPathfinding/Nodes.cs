// Stand-in for A* Pathfinding's nodes and search state (GraphNode, MeshNode, TriangleMeshNode, GridNode, PathNode, PathHandler): the node links, costs and the open list that a path search runs over.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public abstract class GraphNode
    {
        private int m_nodeIndex;

        public Int3 position;
        public bool Walkable = true;
        /// <summary>Connected component: nodes with the same area reach each other.</summary>
        public uint Area;
        public uint Tag;
        public uint Penalty;
        public uint GraphIndex;

        protected GraphNode(AstarPath astar)
        {
            m_nodeIndex = astar.GetNewNodeIndex();
        }

        /// <summary>Index of the node's search data in a PathHandler.</summary>
        public int NodeIndex
        {
            get { return m_nodeIndex; }
        }

        public abstract void GetConnections(GraphNodeDelegate del);

        public abstract bool ContainsConnection(GraphNode node);

        /// <summary>Opens the node's neighbours during a search.</summary>
        public abstract void Open(Path path, PathNode pathNode, PathHandler handler);

        public void UpdateG(Path path, PathNode pathNode)
        {
            pathNode.G = pathNode.parent.G + pathNode.cost + path.GetTraversalCost(this);
        }

        /// <summary>
        /// Updates G and re-queues the node, then does the same for the children that have it
        /// as parent in this search.
        /// </summary>
        public virtual void UpdateRecursiveG(Path path, PathNode pathNode, PathHandler handler)
        {
            UpdateG(path, pathNode);
            handler.PushNode(pathNode);
            GetConnections(delegate(GraphNode other)
            {
                PathNode otherPN = handler.GetPathNode(other);
                if (otherPN.parent == pathNode && otherPN.pathID == handler.PathID)
                {
                    other.UpdateRecursiveG(path, otherPN, handler);
                }
            });
        }
    }

    /// <summary>A polygon node of a navmesh.</summary>
    public abstract class MeshNode : GraphNode
    {
        public GraphNode[] connections;
        public uint[] connectionCosts;

        protected MeshNode(AstarPath astar) : base(astar)
        {
        }

        public abstract Int3 GetVertex(int i);

        public abstract int GetVertexCount();

        public abstract Vector3 ClosestPointOnNode(Vector3 p);

        public abstract bool ContainsPoint(Int3 p);

        public override void GetConnections(GraphNodeDelegate del)
        {
            if (connections == null)
            {
                return;
            }
            for (int i = 0; i < connections.Length; i++)
            {
                del(connections[i]);
            }
        }

        public override bool ContainsConnection(GraphNode node)
        {
            if (connections == null)
            {
                return false;
            }
            for (int i = 0; i < connections.Length; i++)
            {
                if (connections[i] == node)
                {
                    return true;
                }
            }
            return false;
        }

        public override void Open(Path path, PathNode pathNode, PathHandler handler)
        {
            if (connections == null)
            {
                return;
            }
            bool flag2Read = pathNode.flag2;
            for (int i = connections.Length - 1; i >= 0; i--)
            {
                GraphNode other = connections[i];
                if (!path.CanTraverse(other))
                {
                    continue;
                }
                PathNode otherPN = handler.GetPathNode(other);
                if (otherPN == pathNode.parent)
                {
                    continue;
                }

                uint cost = connectionCosts[i];
                if (flag2Read || otherPN.flag2)
                {
                    cost = path.GetConnectionSpecialCost(this, other, cost);
                }

                if (otherPN.pathID != handler.PathID)
                {
                    otherPN.node = other;
                    otherPN.parent = pathNode;
                    otherPN.pathID = handler.PathID;
                    otherPN.cost = cost;
                    otherPN.H = path.CalculateHScore(other);
                    other.UpdateG(path, otherPN);
                    handler.PushNode(otherPN);
                }
                else if (pathNode.G + cost + path.GetTraversalCost(other) < otherPN.G)
                {
                    otherPN.cost = cost;
                    otherPN.parent = pathNode;
                    other.UpdateRecursiveG(path, otherPN, handler);
                }
                else if (otherPN.G + cost + path.GetTraversalCost(this) < pathNode.G && other.ContainsConnection(this))
                {
                    pathNode.parent = otherPN;
                    pathNode.cost = cost;
                    UpdateRecursiveG(path, pathNode, handler);
                }
            }
        }
    }

    /// <summary>Gives the vertices of a navmesh graph's triangles by index.</summary>
    public interface INavmeshHolder
    {
        Int3 GetVertex(int index);
    }

    public class TriangleMeshNode : MeshNode
    {
        private static List<INavmeshHolder> s_navmeshHolders = new List<INavmeshHolder>();

        public int v0;
        public int v1;
        public int v2;

        public TriangleMeshNode(AstarPath astar) : base(astar)
        {
        }

        public static void SetNavmeshHolder(int graphIndex, INavmeshHolder holder)
        {
            while (s_navmeshHolders.Count <= graphIndex)
            {
                s_navmeshHolders.Add(null);
            }
            s_navmeshHolders[graphIndex] = holder;
        }

        public int GetVertexIndex(int i)
        {
            return i == 0 ? v0 : (i == 1 ? v1 : v2);
        }

        public override Int3 GetVertex(int i)
        {
            return s_navmeshHolders[(int)GraphIndex].GetVertex(GetVertexIndex(i));
        }

        public override int GetVertexCount()
        {
            return 3;
        }

        /// <summary>
        /// Index i of the edge (vertex i to vertex i+1) that this triangle shares with other, or
        /// -1.
        /// </summary>
        public int SharedEdge(GraphNode other)
        {
            TriangleMeshNode tri = other as TriangleMeshNode;
            if (tri == null)
            {
                return -1;
            }
            for (int i = 0; i < 3; i++)
            {
                int a = GetVertexIndex(i);
                int b = GetVertexIndex((i + 1) % 3);
                for (int j = 0; j < 3; j++)
                {
                    int c = tri.GetVertexIndex(j);
                    int d = tri.GetVertexIndex((j + 1) % 3);
                    if ((a == d && b == c) || (a == c && b == d))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>Whether p lies inside the triangle, seen from above (XZ).</summary>
        public override bool ContainsPoint(Int3 p)
        {
            Int3 a = GetVertex(0);
            Int3 b = GetVertex(1);
            Int3 c = GetVertex(2);
            long ab = Cross(a, b, p);
            long bc = Cross(b, c, p);
            long ca = Cross(c, a, p);
            return (ab >= 0 && bc >= 0 && ca >= 0) || (ab <= 0 && bc <= 0 && ca <= 0);
        }

        /// <summary>The point of the triangle nearest to p in XZ, at the triangle's height there.</summary>
        public override Vector3 ClosestPointOnNode(Vector3 p)
        {
            Vector3 a = GetVertex(0);
            Vector3 b = GetVertex(1);
            Vector3 c = GetVertex(2);
            Vector2 q = new Vector2(p.x, p.z);
            Vector2 a2 = new Vector2(a.x, a.z);
            Vector2 b2 = new Vector2(b.x, b.z);
            Vector2 c2 = new Vector2(c.x, c.z);

            Vector3 bary;
            if (ContainsPoint((Int3)p))
            {
                bary = Barycentric(q, a2, b2, c2);
            }
            else
            {
                Vector2 best = ClosestOnSegment(q, a2, b2);
                Vector2 candidate = ClosestOnSegment(q, b2, c2);
                if ((candidate - q).sqrMagnitude < (best - q).sqrMagnitude)
                {
                    best = candidate;
                }
                candidate = ClosestOnSegment(q, c2, a2);
                if ((candidate - q).sqrMagnitude < (best - q).sqrMagnitude)
                {
                    best = candidate;
                }
                bary = Barycentric(best, a2, b2, c2);
            }
            return a * bary.x + b * bary.y + c * bary.z;
        }

        private static long Cross(Int3 a, Int3 b, Int3 p)
        {
            return (long)(b.x - a.x) * (p.z - a.z) - (long)(p.x - a.x) * (b.z - a.z);
        }

        private static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float lengthSq = ab.sqrMagnitude;
            if (lengthSq <= 0f)
            {
                return a;
            }
            float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / lengthSq);
            return a + ab * t;
        }

        private static Vector3 Barycentric(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
        {
            float det = (b.y - c.y) * (a.x - c.x) + (c.x - b.x) * (a.y - c.y);
            if (Mathf.Abs(det) < 1e-9f)
            {
                return new Vector3(1f, 0f, 0f);
            }
            float u = ((b.y - c.y) * (p.x - c.x) + (c.x - b.x) * (p.y - c.y)) / det;
            float v = ((c.y - a.y) * (p.x - c.x) + (a.x - c.x) * (p.y - c.y)) / det;
            return new Vector3(u, v, 1f - u - v);
        }
    }

    /// <summary>A node of a grid graph; no grid graph is built here, the type is named by the callers.</summary>
    public class GridNode : GraphNode
    {
        public GridNode(AstarPath astar) : base(astar)
        {
        }

        /// <summary>
        /// Empty in this stub, so a grid node reports no neighbours. The library's GridNode reports
        /// its connected grid neighbours.
        /// </summary>
        public override void GetConnections(GraphNodeDelegate del)
        {
        }

        /// <summary>
        /// Always false in this stub. The library's GridNode checks its real connections.
        /// </summary>
        public override bool ContainsConnection(GraphNode node)
        {
            return false;
        }

        /// <summary>
        /// Empty in this stub, so opening a grid node pushes no neighbours and a search that
        /// reaches one goes no further. The library's GridNode opens its connected neighbours.
        /// </summary>
        public override void Open(Path path, PathNode pathNode, PathHandler handler)
        {
        }

        public Vector3 ClosestPointOnNode(Vector3 p)
        {
            return position;
        }
    }

    /// <summary>A node's state in one search.</summary>
    public class PathNode
    {
        public GraphNode node;
        public PathNode parent;
        /// <summary>Cost of the connection from the parent.</summary>
        public uint cost;
        public uint G;
        public uint H;
        /// <summary>The search that last touched the node; older ids mean unseen.</summary>
        public ushort pathID;
        /// <summary>Marks the target node.</summary>
        public bool flag1;
        /// <summary>Marks the start and end nodes, whose connections get special costs.</summary>
        public bool flag2;
        internal int heapIndex = -1;

        public uint F
        {
            get { return G + H; }
        }
    }

    /// <summary>The search data of every node and the open list (a binary heap on F).</summary>
    public class PathHandler
    {
        private List<PathNode> m_nodes = new List<PathNode>();
        private List<PathNode> m_heap = new List<PathNode>();
        private ushort m_pathID;

        public ushort PathID
        {
            get { return m_pathID; }
        }

        /// <summary>Starts a new search: a new id and an empty open list.</summary>
        public void InitializeForPath(Path p)
        {
            m_pathID++;
            if (m_pathID == 0)
            {
                // The ids wrapped around: stale ids could look current, so every node is cleared.
                m_pathID = 1;
                for (int i = 0; i < m_nodes.Count; i++)
                {
                    if (m_nodes[i] != null)
                    {
                        m_nodes[i].pathID = 0;
                    }
                }
            }
            for (int i = 0; i < m_heap.Count; i++)
            {
                m_heap[i].heapIndex = -1;
            }
            m_heap.Clear();
        }

        public PathNode GetPathNode(GraphNode node)
        {
            int index = node.NodeIndex;
            while (m_nodes.Count <= index)
            {
                m_nodes.Add(null);
            }
            PathNode pathNode = m_nodes[index];
            if (pathNode == null)
            {
                pathNode = new PathNode();
                pathNode.node = node;
                m_nodes[index] = pathNode;
            }
            return pathNode;
        }

        public bool HeapEmpty()
        {
            return m_heap.Count == 0;
        }

        /// <summary>Adds the node to the open list, or moves it up after its F dropped.</summary>
        public void PushNode(PathNode node)
        {
            int i = node.heapIndex;
            if (i < 0 || i >= m_heap.Count || m_heap[i] != node)
            {
                i = m_heap.Count;
                m_heap.Add(node);
                node.heapIndex = i;
            }
            while (i > 0)
            {
                int parent = (i - 1) / 2;
                if (m_heap[parent].F <= node.F)
                {
                    break;
                }
                Swap(i, parent);
                i = parent;
            }
        }

        /// <summary>Removes and returns the open node with the lowest F.</summary>
        public PathNode PopNode()
        {
            PathNode top = m_heap[0];
            int last = m_heap.Count - 1;
            Swap(0, last);
            m_heap.RemoveAt(last);
            top.heapIndex = -1;

            int i = 0;
            while (true)
            {
                int left = i * 2 + 1;
                int right = left + 1;
                int smallest = i;
                if (left < m_heap.Count && m_heap[left].F < m_heap[smallest].F)
                {
                    smallest = left;
                }
                if (right < m_heap.Count && m_heap[right].F < m_heap[smallest].F)
                {
                    smallest = right;
                }
                if (smallest == i)
                {
                    break;
                }
                Swap(i, smallest);
                i = smallest;
            }
            return top;
        }

        private void Swap(int a, int b)
        {
            PathNode t = m_heap[a];
            m_heap[a] = m_heap[b];
            m_heap[b] = t;
            m_heap[a].heapIndex = a;
            m_heap[b].heapIndex = b;
        }
    }
}
