// Stand-in for A* Pathfinding's graphs (NavGraph, RecastGraph, BBTree, AstarData): a recast graph's scan turns the cells of a grid that the meshes on its layer mask cover, less a border of characterRadius, into linked triangle nodes; nearest-node queries run over a box list.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>One step of a graph scan.</summary>
    public struct Progress
    {
        public float progress;
        public string description;

        public Progress(float progress, string description)
        {
            this.progress = progress;
            this.description = description;
        }
    }

    public enum GraphUpdateThreading
    {
        UnityThread,
        SeparateThread,
        SeparateAndUnityInit
    }

    /// <summary>A change to the graphs inside bounds.</summary>
    public class GraphUpdateObject
    {
        /// <summary>
        /// Only the bounds are held; the library's update object also carries what to change inside
        /// them, such as walkability, penalty and tag.
        /// </summary>
        public Bounds bounds;

        public GraphUpdateObject(Bounds bounds)
        {
            this.bounds = bounds;
        }
    }

    /// <summary>Where a line cast hit.</summary>
    public struct GraphHitInfo
    {
        public Vector3 origin;
        public Vector3 point;
        public GraphNode node;
    }

    /// <summary>Gizmo colours.</summary>
    public static class AstarColor
    {
        public static Color NodeConnection = new Color(1f, 1f, 1f, 0.9f);
        public static Color UnwalkableNode = new Color(1f, 0f, 0f, 0.5f);
    }

    public abstract class NavGraph
    {
        public AstarPath active;
        public uint graphIndex;
        public Matrix4x4 matrix = Matrix4x4.identity;

        public virtual void Awake()
        {
        }

        /// <summary>
        /// Draws nothing for any graph type, so gizmo settings such as showNodeConnections and
        /// showMeshOutline have no effect; the library draws the nodes and their connections here.
        /// </summary>
        public virtual void OnDrawGizmos(bool drawNodes)
        {
        }

        public abstract void GetNodes(GraphNodeDelegateCancelable del);

        public virtual IEnumerable<Progress> ScanInternal()
        {
            yield break;
        }

        public NNInfo GetNearest(Vector3 position)
        {
            return GetNearest(position, NNConstraint.None);
        }

        public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
        {
            return GetNearest(position, constraint, null);
        }

        /// <summary>The suitable node nearest to position (any distance).</summary>
        public virtual NNInfo GetNearest(Vector3 position, NNConstraint constraint, GraphNode hint)
        {
            float bestSqr = float.PositiveInfinity;
            GraphNode best = null;
            GetNodes(delegate(GraphNode node)
            {
                float sqr = ((Vector3)node.position - position).sqrMagnitude;
                if (sqr < bestSqr && (constraint == null || constraint.Suitable(node)))
                {
                    bestSqr = sqr;
                    best = node;
                }
                return true;
            });
            return new NNInfo(best);
        }

        /// <summary>Whether the node was reached by the path's search.</summary>
        public static bool InSearchTree(GraphNode node, Path path)
        {
            if (path == null || path.pathHandler == null)
            {
                return true;
            }
            return path.pathHandler.GetPathNode(node).pathID == path.pathHandler.PathID;
        }

        /// <summary>
        /// Always gives the connection colour and ignores both the node and the search data; the
        /// library picks the colour by the debug mode set on AstarPath, such as by area, penalty or
        /// search cost.
        /// </summary>
        public Color NodeColor(GraphNode node, PathHandler data)
        {
            return AstarColor.NodeConnection;
        }
    }

    /// <summary>
    /// The node boxes (in XZ), indexed by a uniform grid of buckets about twice the average box
    /// size; queries look at the buckets around the point.
    /// </summary>
    public class BBTree
    {
        private List<MeshNode> m_nodes = new List<MeshNode>();
        private List<Rect> m_boxes = new List<Rect>();
        private Dictionary<long, List<int>> m_buckets;
        private float m_bucketSize;
        private int m_minBX;
        private int m_maxBX;
        private int m_minBZ;
        private int m_maxBZ;
        private int[] m_visited;
        private int m_visitStamp;

        public void Clear()
        {
            m_nodes.Clear();
            m_boxes.Clear();
            m_buckets = null;
        }

        public void EnsureCapacity(int count)
        {
            if (m_nodes.Capacity < count)
            {
                m_nodes.Capacity = count;
                m_boxes.Capacity = count;
            }
        }

        /// <summary>Adds the node's box (in XZ, Int3 units) and returns its index.</summary>
        protected int GetBox(MeshNode node)
        {
            Int3 first = node.GetVertex(0);
            float xMin = first.x;
            float xMax = first.x;
            float zMin = first.z;
            float zMax = first.z;
            for (int i = 1; i < node.GetVertexCount(); i++)
            {
                Int3 v = node.GetVertex(i);
                xMin = Math.Min(xMin, v.x);
                xMax = Math.Max(xMax, v.x);
                zMin = Math.Min(zMin, v.z);
                zMax = Math.Max(zMax, v.z);
            }
            m_nodes.Add(node);
            m_boxes.Add(new Rect(xMin, zMin, xMax - xMin, zMax - zMin));
            m_buckets = null;
            return m_nodes.Count - 1;
        }

        public virtual void RebuildFrom(MeshNode[] nodes)
        {
            Clear();
            EnsureCapacity(nodes.Length);
            RebuildFromInternal(nodes, 0, nodes.Length, false);
        }

        /// <summary>Adds the boxes of nodes[from..to).</summary>
        protected void RebuildFromInternal(MeshNode[] nodes, int from, int to, bool odd)
        {
            // The odd flag is not read, and the boxes are only appended to a list; in the library
            // the flag alternates the axis on which the tree splits the boxes as it is built.
            for (int i = from; i < to; i++)
            {
                GetBox(nodes[i]);
            }
        }

        /// <summary>A suitable node that contains p (seen from above), or null.</summary>
        public GraphNode QueryInside(Vector3 p, NNConstraint constraint)
        {
            EnsureIndex();
            Int3 ip = (Int3)p;
            List<int> bucket;
            if (m_nodes.Count == 0 || !m_buckets.TryGetValue(Key(BucketOf(ip.x), BucketOf(ip.z)), out bucket))
            {
                return null;
            }
            Vector2 q = new Vector2(ip.x, ip.z);
            for (int i = 0; i < bucket.Count; i++)
            {
                int n = bucket[i];
                if (m_boxes[n].Contains(q) && m_nodes[n].ContainsPoint(ip) && (constraint == null || constraint.Suitable(m_nodes[n])))
                {
                    return m_nodes[n];
                }
            }
            return null;
        }

        /// <summary>
        /// The suitable node whose closest point is nearest to p (distance seen from above),
        /// searching rings of buckets outward from p until no nearer node can follow.
        /// </summary>
        public NNInfo QueryClosest(Vector3 p, NNConstraint constraint, out float distance)
        {
            EnsureIndex();
            NNInfo best = new NNInfo(null);
            float bestSqr = float.PositiveInfinity;
            distance = float.PositiveInfinity;
            if (m_nodes.Count == 0)
            {
                return best;
            }
            Int3 ip = (Int3)p;
            int cx = BucketOf(ip.x);
            int cz = BucketOf(ip.z);
            int maxRing = Math.Max(Math.Max(Math.Abs(cx - m_minBX), Math.Abs(cx - m_maxBX)), Math.Max(Math.Abs(cz - m_minBZ), Math.Abs(cz - m_maxBZ)));
            float ringWorld = m_bucketSize * Int3.PrecisionFactor;
            m_visitStamp++;
            for (int r = 0; r <= maxRing; r++)
            {
                float reach = (r - 1) * ringWorld;
                if (r > 1 && bestSqr <= reach * reach)
                {
                    break;
                }
                for (int bz = cz - r; bz <= cz + r; bz++)
                {
                    for (int bx = cx - r; bx <= cx + r; bx++)
                    {
                        if (Math.Max(Math.Abs(bx - cx), Math.Abs(bz - cz)) != r)
                        {
                            continue;
                        }
                        List<int> bucket;
                        if (!m_buckets.TryGetValue(Key(bx, bz), out bucket))
                        {
                            continue;
                        }
                        for (int i = 0; i < bucket.Count; i++)
                        {
                            int n = bucket[i];
                            if (m_visited[n] == m_visitStamp)
                            {
                                continue;
                            }
                            m_visited[n] = m_visitStamp;
                            if (constraint != null && !constraint.Suitable(m_nodes[n]))
                            {
                                continue;
                            }
                            Vector3 closest = m_nodes[n].ClosestPointOnNode(p);
                            Vector3 d = closest - p;
                            d.y = 0f;
                            float sqr = d.sqrMagnitude;
                            if (sqr < bestSqr)
                            {
                                bestSqr = sqr;
                                best.node = m_nodes[n];
                                best.clampedPosition = closest;
                            }
                        }
                    }
                }
            }
            distance = Mathf.Sqrt(bestSqr);
            return best;
        }

        private int BucketOf(float v)
        {
            return (int)Math.Floor(v / m_bucketSize);
        }

        private static long Key(int x, int z)
        {
            return ((long)x << 32) ^ (uint)z;
        }

        private void EnsureIndex()
        {
            if (m_buckets != null)
            {
                return;
            }
            m_buckets = new Dictionary<long, List<int>>();
            m_visited = new int[m_nodes.Count];
            m_visitStamp = 0;
            if (m_nodes.Count == 0)
            {
                return;
            }
            double extent = 0;
            for (int i = 0; i < m_boxes.Count; i++)
            {
                extent += Math.Max(m_boxes[i].width, m_boxes[i].height);
            }
            m_bucketSize = (float)Math.Max(1.0, 2 * extent / m_boxes.Count);
            m_minBX = int.MaxValue;
            m_minBZ = int.MaxValue;
            m_maxBX = int.MinValue;
            m_maxBZ = int.MinValue;
            for (int i = 0; i < m_boxes.Count; i++)
            {
                Rect box = m_boxes[i];
                int x0 = BucketOf(box.xMin);
                int x1 = BucketOf(box.xMax);
                int z0 = BucketOf(box.yMin);
                int z1 = BucketOf(box.yMax);
                m_minBX = Math.Min(m_minBX, x0);
                m_maxBX = Math.Max(m_maxBX, x1);
                m_minBZ = Math.Min(m_minBZ, z0);
                m_maxBZ = Math.Max(m_maxBZ, z1);
                for (int z = z0; z <= z1; z++)
                {
                    for (int x = x0; x <= x1; x++)
                    {
                        List<int> bucket;
                        if (!m_buckets.TryGetValue(Key(x, z), out bucket))
                        {
                            bucket = new List<int>();
                            m_buckets.Add(Key(x, z), bucket);
                        }
                        bucket.Add(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A navmesh graph. The scan lays a grid of cellSize cells over the triangles of the meshes on
    /// the layers in mask (no voxel heights, erosion or region merging): covered cells become
    /// pairs of triangles, triangles that share an edge are linked, and linked triangles get the
    /// same area.
    /// </summary>
    public class RecastGraph : NavGraph, INavmesh, INavmeshHolder, IRaycastableGraph
    {
        /// <summary>
        /// The scan does not read the forced bounds and takes every mesh on the mask wherever it
        /// lies; the library builds the navmesh only inside these bounds.
        /// </summary>
        public Vector3 forcedBoundsCenter;
        public Vector3 forcedBoundsSize = new Vector3(100, 40, 100);
        public bool rasterizeMeshes = true;
        /// <summary>
        /// Not read: the nearest-node search always measures distance seen from above, which the
        /// library does only when this is set.
        /// </summary>
        public bool nearestSearchOnlyXZ;
        public float colliderRasterizeDetail = 10;
        public bool showNodeConnections;
        public bool showMeshOutline = true;
        public float characterRadius = 0.5f;
        public float minRegionSize = 3;
        /// <summary>
        /// Neither this nor editorTileSize is read, so the scan always builds one untiled mesh; the
        /// library splits the graph into tiles of editorTileSize voxels when this is set.
        /// </summary>
        public bool useTiles;
        public float maxEdgeLength = 20;
        public float contourMaxError = 2;
        public int editorTileSize = 128;
        public float cellSize = 0.5f;
        public float cellHeight = 0.4f;
        /// <summary>
        /// Neither this nor walkableHeight is read, so no step between neighbouring cells and no
        /// free height above a cell is checked; the library uses them to limit climbable steps and
        /// to drop cells with too little headroom.
        /// </summary>
        public float walkableClimb = 0.5f;
        public float walkableHeight = 2;
        /// <summary>
        /// Not read: triangles of any slope become walkable here, while the library leaves out
        /// surfaces steeper than this many degrees.
        /// </summary>
        public float maxSlope = 30;
        public LayerMask mask = -1;
        /// <summary>The nearest-node lookup; may be replaced before a scan.</summary>
        public BBTree bbTree = new BBTree();

        public TriangleMeshNode[] nodes = new TriangleMeshNode[0];
        public Int3[] vertices = new Int3[0];

        public Bounds forcedBounds
        {
            get { return new Bounds(forcedBoundsCenter, forcedBoundsSize); }
        }

        public Int3 GetVertex(int index)
        {
            return vertices[index];
        }

        public override void GetNodes(GraphNodeDelegateCancelable del)
        {
            for (int i = 0; i < nodes.Length; i++)
            {
                if (!del(nodes[i]))
                {
                    return;
                }
            }
        }

        /// <summary>The suitable node under position, or null.</summary>
        public GraphNode PointOnNavmesh(Vector3 position, NNConstraint constraint)
        {
            return bbTree.QueryInside(position, constraint);
        }

        /// <summary>
        /// The suitable node under position, else the one with the nearest closest point (within
        /// maxNearestNodeDistance when the constraint limits the distance).
        /// </summary>
        public override NNInfo GetNearest(Vector3 position, NNConstraint constraint, GraphNode hint)
        {
            GraphNode inside = bbTree.QueryInside(position, constraint);
            if (inside != null)
            {
                NNInfo info = new NNInfo(inside);
                info.clampedPosition = ((MeshNode)inside).ClosestPointOnNode(position);
                return info;
            }
            float distance;
            NNInfo closest = bbTree.QueryClosest(position, constraint, out distance);
            if (constraint != null && constraint.constrainDistance && active != null && distance > active.maxNearestNodeDistance)
            {
                return new NNInfo(null);
            }
            return closest;
        }

        public bool Linecast(Vector3 start, Vector3 end)
        {
            return Linecast(start, end, null);
        }

        public bool Linecast(Vector3 start, Vector3 end, GraphNode hint)
        {
            GraphHitInfo hit;
            return Linecast(start, end, hint, out hit, null);
        }

        public bool Linecast(Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit)
        {
            return Linecast(start, end, hint, out hit, null);
        }

        /// <summary>
        /// Walks from the triangle of start (hint, else the nearest) across shared edges toward
        /// end (seen from above). True (a hit) when the line leaves the navmesh or meets an
        /// unwalkable triangle before reaching the triangle of end.
        /// </summary>
        public bool Linecast(Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit, List<GraphNode> trace)
        {
            hit = new GraphHitInfo();
            hit.origin = start;
            hit.point = start;
            TriangleMeshNode node = (hint as TriangleMeshNode) ?? (GetNearest(start, NNConstraint.None, null).node as TriangleMeshNode);
            if (node == null)
            {
                return true;
            }
            Int3 endInt = (Int3)end;
            Vector2 s = new Vector2(start.x, start.z);
            Vector2 e = new Vector2(end.x, end.z);
            TriangleMeshNode previous = null;
            for (int steps = 0; steps <= nodes.Length; steps++)
            {
                if (trace != null)
                {
                    trace.Add(node);
                }
                if (!node.Walkable)
                {
                    hit.node = node;
                    return true;
                }
                if (node.ContainsPoint(endInt))
                {
                    return false;
                }

                TriangleMeshNode next = null;
                for (int i = 0; i < 3 && next == null; i++)
                {
                    Vector3 a = node.GetVertex(i);
                    Vector3 b = node.GetVertex((i + 1) % 3);
                    Vector2 point;
                    if (!SegmentsIntersect(s, e, new Vector2(a.x, a.z), new Vector2(b.x, b.z), out point))
                    {
                        continue;
                    }
                    for (int c = 0; c < node.connections.Length; c++)
                    {
                        TriangleMeshNode other = node.connections[c] as TriangleMeshNode;
                        if (other != null && other != previous && node.SharedEdge(other) == i)
                        {
                            next = other;
                            break;
                        }
                    }
                    hit.point = new Vector3(point.x, a.y, point.y);
                }
                if (next == null)
                {
                    hit.node = node;
                    return true;
                }
                previous = node;
                node = next;
            }
            return true;
        }

        private static bool SegmentsIntersect(Vector2 p, Vector2 p2, Vector2 q, Vector2 q2, out Vector2 point)
        {
            point = Vector2.zero;
            Vector2 r = p2 - p;
            Vector2 d = q2 - q;
            float denom = r.x * d.y - r.y * d.x;
            if (Mathf.Abs(denom) < 1e-9f)
            {
                return false;
            }
            float t = ((q.x - p.x) * d.y - (q.y - p.y) * d.x) / denom;
            float u = ((q.x - p.x) * r.y - (q.y - p.y) * r.x) / denom;
            if (t < 0f || t > 1f || u < 0f || u > 1f)
            {
                return false;
            }
            point = p + r * t;
            return true;
        }

        public override IEnumerable<Progress> ScanInternal()
        {
            yield return new Progress(0f, "Collecting meshes");
            List<Vector3> points = new List<Vector3>();
            List<int> tris = new List<int>();
            if (rasterizeMeshes)
            {
                MeshFilter[] filters = UnityEngine.Object.FindObjectsOfType<MeshFilter>();
                for (int i = 0; i < filters.Length; i++)
                {
                    if (((1 << filters[i].gameObject.layer) & mask.value) == 0 || filters[i].mesh.vertexCount == 0)
                    {
                        continue;
                    }
                    Matrix4x4 m = filters[i].transform.localToWorldMatrix;
                    Mesh mesh = filters[i].mesh;
                    int offset = points.Count;
                    Vector3[] meshVertices = mesh.vertices;
                    for (int v = 0; v < meshVertices.Length; v++)
                    {
                        points.Add(m.MultiplyPoint3x4(meshVertices[v]));
                    }
                    int[] meshTriangles = mesh.triangles;
                    for (int t = 0; t < meshTriangles.Length; t++)
                    {
                        tris.Add(meshTriangles[t] + offset);
                    }
                }
            }
            yield return new Progress(0.3f, "Rasterizing");
            List<Vector3> cellPoints = new List<Vector3>();
            List<int> cellTris = new List<int>();
            Rasterize(points, tris, cellPoints, cellTris);
            yield return new Progress(0.6f, "Building nodes");
            BuildNodes(cellPoints, cellTris);
            yield return new Progress(1f, "Done");
        }

        /// <summary>
        /// Lays a grid of cellSize cells (seen from above) over the triangles; a cell whose
        /// centre lies in a triangle is walkable at that triangle's height and becomes two
        /// triangles whose corners are shared with the neighbouring cells, so overlapping or
        /// touching meshes become one connected navmesh. A cell nearer than characterRadius (in
        /// whole cells) to a cell that is not walkable is left out, as recast erodes its navmesh.
        /// </summary>
        private void Rasterize(List<Vector3> points, List<int> tris, List<Vector3> outPoints, List<int> outTris)
        {
            if (tris.Count < 3 || cellSize <= 0f)
            {
                return;
            }
            float minX = float.PositiveInfinity;
            float minZ = float.PositiveInfinity;
            float maxX = float.NegativeInfinity;
            float maxZ = float.NegativeInfinity;
            for (int i = 0; i < tris.Count; i++)
            {
                Vector3 p = points[tris[i]];
                minX = Math.Min(minX, p.x);
                minZ = Math.Min(minZ, p.z);
                maxX = Math.Max(maxX, p.x);
                maxZ = Math.Max(maxZ, p.z);
            }
            int width = Math.Max(1, (int)Math.Ceiling((maxX - minX) / cellSize));
            int depth = Math.Max(1, (int)Math.Ceiling((maxZ - minZ) / cellSize));
            float[] heights = new float[width * depth];
            bool[] walkable = new bool[width * depth];

            for (int t = 0; t + 2 < tris.Count; t += 3)
            {
                Vector3 a = points[tris[t]];
                Vector3 b = points[tris[t + 1]];
                Vector3 c = points[tris[t + 2]];
                int x0 = Math.Max(0, (int)Math.Floor((Math.Min(a.x, Math.Min(b.x, c.x)) - minX) / cellSize));
                int x1 = Math.Min(width - 1, (int)Math.Floor((Math.Max(a.x, Math.Max(b.x, c.x)) - minX) / cellSize));
                int z0 = Math.Max(0, (int)Math.Floor((Math.Min(a.z, Math.Min(b.z, c.z)) - minZ) / cellSize));
                int z1 = Math.Min(depth - 1, (int)Math.Floor((Math.Max(a.z, Math.Max(b.z, c.z)) - minZ) / cellSize));
                float area = (b.x - a.x) * (c.z - a.z) - (c.x - a.x) * (b.z - a.z);
                if (Mathf.Abs(area) < 1e-9f)
                {
                    continue;
                }
                for (int z = z0; z <= z1; z++)
                {
                    for (int x = x0; x <= x1; x++)
                    {
                        float px = minX + (x + 0.5f) * cellSize;
                        float pz = minZ + (z + 0.5f) * cellSize;
                        float u = ((b.x - px) * (c.z - pz) - (c.x - px) * (b.z - pz)) / area;
                        float v = ((c.x - px) * (a.z - pz) - (a.x - px) * (c.z - pz)) / area;
                        float w = 1f - u - v;
                        if (u < 0f || v < 0f || w < 0f)
                        {
                            continue;
                        }
                        int cell = z * width + x;
                        float y = a.y * u + b.y * v + c.y * w;
                        heights[cell] = walkable[cell] ? Math.Max(heights[cell], y) : y;
                        walkable[cell] = true;
                    }
                }
            }
            int radius = (int)Math.Ceiling(characterRadius / cellSize);
            bool[] covered = (bool[])walkable.Clone();
            for (int cell = 0; cell < walkable.Length; cell++)
            {
                for (int dz = -radius; dz <= radius && walkable[cell]; dz++)
                {
                    for (int dx = -radius; dx <= radius; dx++)
                    {
                        int x = cell % width + dx;
                        int z = cell / width + dz;
                        if (x < 0 || z < 0 || x >= width || z >= depth || !covered[z * width + x])
                        {
                            walkable[cell] = false;
                            break;
                        }
                    }
                }
            }

            Dictionary<int, int> corners = new Dictionary<int, int>();
            for (int z = 0; z < depth; z++)
            {
                for (int x = 0; x < width; x++)
                {
                    int cell = z * width + x;
                    if (!walkable[cell])
                    {
                        continue;
                    }
                    int c0 = Corner(corners, outPoints, x, z, width, minX, minZ, heights[cell]);
                    int c1 = Corner(corners, outPoints, x + 1, z, width, minX, minZ, heights[cell]);
                    int c2 = Corner(corners, outPoints, x, z + 1, width, minX, minZ, heights[cell]);
                    int c3 = Corner(corners, outPoints, x + 1, z + 1, width, minX, minZ, heights[cell]);
                    outTris.Add(c2);
                    outTris.Add(c1);
                    outTris.Add(c0);
                    outTris.Add(c2);
                    outTris.Add(c3);
                    outTris.Add(c1);
                }
            }
        }

        /// <summary>The index of the grid corner (x, z), added at the first cell that uses it.</summary>
        private int Corner(Dictionary<int, int> corners, List<Vector3> outPoints, int x, int z, int width, float minX, float minZ, float y)
        {
            int key = z * (width + 1) + x;
            int index;
            if (!corners.TryGetValue(key, out index))
            {
                index = outPoints.Count;
                outPoints.Add(new Vector3(minX + x * cellSize, y, minZ + z * cellSize));
                corners.Add(key, index);
            }
            return index;
        }

        private void BuildNodes(List<Vector3> points, List<int> tris)
        {
            TriangleMeshNode.SetNavmeshHolder((int)graphIndex, this);

            Dictionary<Int3, int> welded = new Dictionary<Int3, int>();
            List<Int3> verts = new List<Int3>();
            int[] remap = new int[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                Int3 p = (Int3)points[i];
                int index;
                if (!welded.TryGetValue(p, out index))
                {
                    index = verts.Count;
                    verts.Add(p);
                    welded.Add(p, index);
                }
                remap[i] = index;
            }
            vertices = verts.ToArray();

            List<TriangleMeshNode> built = new List<TriangleMeshNode>();
            for (int t = 0; t + 2 < tris.Count; t += 3)
            {
                int a = remap[tris[t]];
                int b = remap[tris[t + 1]];
                int c = remap[tris[t + 2]];
                if (a == b || b == c || c == a)
                {
                    continue;
                }
                TriangleMeshNode node = new TriangleMeshNode(active);
                node.GraphIndex = graphIndex;
                node.v0 = a;
                node.v1 = b;
                node.v2 = c;
                node.position = new Int3((vertices[a].x + vertices[b].x + vertices[c].x) / 3, (vertices[a].y + vertices[b].y + vertices[c].y) / 3, (vertices[a].z + vertices[b].z + vertices[c].z) / 3);
                built.Add(node);
            }
            nodes = built.ToArray();

            // Triangles that share an edge (the same two vertices) are linked both ways.
            Dictionary<long, TriangleMeshNode> edges = new Dictionary<long, TriangleMeshNode>();
            List<GraphNode>[] links = new List<GraphNode>[nodes.Length];
            Dictionary<TriangleMeshNode, int> indexOf = new Dictionary<TriangleMeshNode, int>();
            for (int i = 0; i < nodes.Length; i++)
            {
                links[i] = new List<GraphNode>();
                indexOf[nodes[i]] = i;
            }
            for (int i = 0; i < nodes.Length; i++)
            {
                for (int e = 0; e < 3; e++)
                {
                    int a = nodes[i].GetVertexIndex(e);
                    int b = nodes[i].GetVertexIndex((e + 1) % 3);
                    long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
                    TriangleMeshNode other;
                    if (edges.TryGetValue(key, out other))
                    {
                        if (!links[i].Contains(other))
                        {
                            links[i].Add(other);
                            links[indexOf[other]].Add(nodes[i]);
                        }
                    }
                    else
                    {
                        edges.Add(key, nodes[i]);
                    }
                }
            }
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i].connections = links[i].ToArray();
                nodes[i].connectionCosts = new uint[links[i].Count];
                for (int c = 0; c < links[i].Count; c++)
                {
                    nodes[i].connectionCosts[c] = (uint)(nodes[i].position - links[i][c].position).costMagnitude;
                }
            }

            FloodFill();
            bbTree.RebuildFrom(nodes);
        }

        /// <summary>Gives every group of linked walkable nodes its own area number, from 1.</summary>
        public void FloodFill()
        {
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i].Area = 0;
            }
            uint area = 0;
            Stack<TriangleMeshNode> stack = new Stack<TriangleMeshNode>();
            for (int i = 0; i < nodes.Length; i++)
            {
                if (nodes[i].Area != 0 || !nodes[i].Walkable)
                {
                    continue;
                }
                area++;
                nodes[i].Area = area;
                stack.Push(nodes[i]);
                while (stack.Count > 0)
                {
                    TriangleMeshNode node = stack.Pop();
                    for (int c = 0; c < node.connections.Length; c++)
                    {
                        TriangleMeshNode other = node.connections[c] as TriangleMeshNode;
                        if (other != null && other.Area == 0 && other.Walkable)
                        {
                            other.Area = area;
                            stack.Push(other);
                        }
                    }
                }
            }
        }
    }

    /// <summary>Holds the graphs of an AstarPath.</summary>
    public class AstarData
    {
        public AstarPath active;
        public NavGraph[] graphs = new NavGraph[0];

        /// <summary>Creates a graph of the type, adds it and wakes it.</summary>
        public NavGraph AddGraph(Type type)
        {
            NavGraph graph = (NavGraph)Activator.CreateInstance(type);
            graph.active = active;
            graph.graphIndex = (uint)graphs.Length;
            NavGraph[] grown = new NavGraph[graphs.Length + 1];
            graphs.CopyTo(grown, 0);
            grown[graphs.Length] = graph;
            graphs = grown;
            graph.Awake();
            return graph;
        }

        /// <summary>
        /// Serialized graph caches are not read here: the graphs are scanned from the scene
        /// instead, which is what such a cache holds the result of.
        /// </summary>
        public void DeserializeGraphs(byte[] bytes)
        {
            active.Scan();
        }

        /// <summary>The graph that a node belongs to.</summary>
        public static NavGraph GetGraph(GraphNode node)
        {
            if (node == null || AstarPath.active == null)
            {
                return null;
            }
            NavGraph[] graphs = AstarPath.active.graphs;
            return node.GraphIndex < graphs.Length ? graphs[node.GraphIndex] : null;
        }
    }
}

namespace Pathfinding.Serialization.JsonFx
{
    /// <summary>Marks a class whose members are serialized only when marked.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class JsonOptInAttribute : Attribute
    {
    }
}
