// Stand-in for A* Pathfinding's AstarPath, Seeker and path modifiers: paths queued with StartPath are searched on the next logical frame (or at once with WaitForPath) and handed back through the seeker's modifiers to the callback.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Works on the game's logical frames (RealUpdate), so that paths complete on the same frame for
/// every player of a synchronised battle; it takes no sync id, as a plain MonoBehaviour.
/// </summary>
public class AstarPath : PvpBehaviour
{
    public static AstarPath active;

    public AstarData astarData = new AstarData();
    /// <summary>Largest distance from a query point to the node that GetNearest returns.</summary>
    public float maxNearestNodeDistance = 100;
    public PathLog logPathResults = PathLog.Normal;
    public bool showSearchTree;
    /// <summary>The search data and the path of the last search, for gizmos.</summary>
    public PathHandler debugPathData;
    public Path debugPath;

    private PathHandler m_pathHandler = new PathHandler();
    private Queue<Path> m_pathQueue = new Queue<Path>();
    private int m_nextNodeIndex;

    public NavGraph[] graphs
    {
        get { return astarData.graphs; }
    }

    public AstarPath()
    {
        NeedSync = false;
    }

    protected override void RealAwake()
    {
        active = this;
        astarData.active = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (active == this)
        {
            active = null;
        }
    }

    protected override void RealUpdate()
    {
        NavmeshCut.UpdateCuts(this);
        while (m_pathQueue.Count > 0)
        {
            CalculatePath(m_pathQueue.Dequeue());
        }
    }

    public int GetNewNodeIndex()
    {
        return m_nextNodeIndex++;
    }

    /// <summary>Scans every graph.</summary>
    public void Scan()
    {
        NavGraph[] all = graphs;
        for (int i = 0; i < all.Length; i++)
        {
            foreach (Progress p in all[i].ScanInternal())
            {
            }
        }
    }

    public NNInfo GetNearest(Vector3 position)
    {
        return GetNearest(position, NNConstraint.None);
    }

    public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
    {
        return GetNearest(position, constraint, null);
    }

    /// <summary>
    /// The nearest suitable node over all graphs, with the position moved onto it; no node when
    /// the constraint limits the distance and none is within maxNearestNodeDistance.
    /// </summary>
    public NNInfo GetNearest(Vector3 position, NNConstraint constraint, GraphNode hint)
    {
        NNInfo best = new NNInfo(null);
        float bestSqr = float.PositiveInfinity;
        NavGraph[] all = graphs;
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i] == null || (constraint != null && !constraint.SuitableGraph(i, all[i])))
            {
                continue;
            }
            NNInfo info = all[i].GetNearest(position, constraint, hint);
            if (info.node == null)
            {
                continue;
            }
            float sqr = (info.clampedPosition - position).sqrMagnitude;
            if (sqr < bestSqr)
            {
                bestSqr = sqr;
                best = info;
            }
        }
        if (constraint != null && constraint.constrainDistance && bestSqr > maxNearestNodeDistance * maxNearestNodeDistance)
        {
            return new NNInfo(null);
        }
        return best;
    }

    /// <summary>Queues the path; it is searched on the next Update.</summary>
    public static void StartPath(Path p)
    {
        active.m_pathQueue.Enqueue(p);
    }

    /// <summary>Searches the path now if it is still queued.</summary>
    public static void WaitForPath(Path p)
    {
        AstarPath astar = active;
        if (p.IsDone() || !astar.m_pathQueue.Contains(p))
        {
            return;
        }
        Queue<Path> rest = new Queue<Path>();
        while (astar.m_pathQueue.Count > 0)
        {
            Path queued = astar.m_pathQueue.Dequeue();
            if (queued != p)
            {
                rest.Enqueue(queued);
            }
        }
        astar.m_pathQueue = rest;
        astar.CalculatePath(p);
    }

    private void CalculatePath(Path p)
    {
        m_pathHandler.InitializeForPath(p);
        p.pathHandler = m_pathHandler;
        if (p.CompleteState == PathCompleteState.NotCalculated)
        {
            p.Prepare();
        }
        if (p.CompleteState == PathCompleteState.NotCalculated)
        {
            p.Initialize();
        }
        if (p.CompleteState == PathCompleteState.NotCalculated)
        {
            p.CalculateStep(long.MaxValue);
        }
        p.Cleanup();
        debugPath = p;
        debugPathData = m_pathHandler;
        if (p.error && logPathResults != PathLog.None)
        {
            Debug.LogWarning("Path failed: " + p.errorLog);
        }
        p.ReturnPath();
    }
}

namespace Pathfinding
{
    /// <summary>What a modifier reads and writes.</summary>
    [System.Flags]
    public enum ModifierData
    {
        All = -1,
        None = 0,
        StrictNodePath = 1,
        NodePath = 2,
        StrictVectorPath = 4,
        VectorPath = 8,
        Original = 16,
        Nodes = 3,
        Vector = 12
    }

    /// <summary>A path post-processor that sits on the seeker's object.</summary>
    public abstract class MonoModifier : MonoBehaviour
    {
        /// <summary>Modifiers with a higher priority run first.</summary>
        public int Priority;

        public abstract ModifierData input { get; }

        public abstract ModifierData output { get; }

        public abstract void Apply(Path p, ModifierData source);
    }

    /// <summary>Puts the exact start and end points at the ends of the path.</summary>
    public class StartEndModifier
    {
        public enum Exactness
        {
            SnapToNode,
            Original,
            ClosestOnNode
        }

        public Exactness exactStartPoint = Exactness.ClosestOnNode;
        public Exactness exactEndPoint = Exactness.ClosestOnNode;
        public bool useGraphRaycasting;

        public void Apply(Path p)
        {
            ABPath ab = p as ABPath;
            if (ab == null || ab.vectorPath.Count == 0)
            {
                return;
            }
            if (exactStartPoint != Exactness.SnapToNode)
            {
                ab.vectorPath[0] = exactStartPoint == Exactness.Original ? ab.originalStartPoint : ab.startPoint;
            }
            if (exactEndPoint != Exactness.SnapToNode)
            {
                ab.vectorPath[ab.vectorPath.Count - 1] = exactEndPoint == Exactness.Original ? ab.originalEndPoint : ab.endPoint;
            }
        }
    }

    /// <summary>Straightens a path through its triangles (the funnel, string-pulling).</summary>
    public class FunnelModifier : MonoModifier
    {
        public override ModifierData input
        {
            get { return ModifierData.StrictVectorPath; }
        }

        public override ModifierData output
        {
            get { return ModifierData.VectorPath; }
        }

        public override void Apply(Path p, ModifierData source)
        {
            List<GraphNode> nodes = p.path;
            List<Vector3> points = p.vectorPath;
            if (nodes == null || points == null || nodes.Count < 2 || points.Count < 2)
            {
                return;
            }

            // Portals between consecutive triangles, left and right seen along the path (XZ).
            List<Vector3> left = new List<Vector3>();
            List<Vector3> right = new List<Vector3>();
            Vector3 start = points[0];
            Vector3 end = points[points.Count - 1];
            left.Add(start);
            right.Add(start);
            for (int i = 0; i < nodes.Count - 1; i++)
            {
                TriangleMeshNode a = nodes[i] as TriangleMeshNode;
                TriangleMeshNode b = nodes[i + 1] as TriangleMeshNode;
                int edge = a != null ? a.SharedEdge(b) : -1;
                if (edge < 0)
                {
                    return;
                }
                Vector3 v0 = a.GetVertex(edge);
                Vector3 v1 = a.GetVertex((edge + 1) % 3);
                // Leaving a counter-clockwise triangle through its edge v0-v1, v1 is on the left.
                if (Area2(a.GetVertex(0), a.GetVertex(1), a.GetVertex(2)) >= 0)
                {
                    left.Add(v1);
                    right.Add(v0);
                }
                else
                {
                    left.Add(v0);
                    right.Add(v1);
                }
            }
            left.Add(end);
            right.Add(end);

            List<Vector3> result = new List<Vector3>();
            result.Add(start);
            Vector3 apex = start;
            Vector3 portalLeft = left[0];
            Vector3 portalRight = right[0];
            int apexIndex = 0;
            int leftIndex = 0;
            int rightIndex = 0;
            for (int i = 1; i < left.Count; i++)
            {
                Vector3 l = left[i];
                Vector3 r = right[i];
                if (Area2(apex, portalRight, r) >= 0f)
                {
                    if (apex == portalRight || Area2(apex, portalLeft, r) < 0f)
                    {
                        portalRight = r;
                        rightIndex = i;
                    }
                    else
                    {
                        if (result[result.Count - 1] != portalLeft)
                        {
                            result.Add(portalLeft);
                        }
                        apex = portalLeft;
                        apexIndex = leftIndex;
                        portalLeft = apex;
                        portalRight = apex;
                        leftIndex = apexIndex;
                        rightIndex = apexIndex;
                        i = apexIndex;
                        continue;
                    }
                }
                if (Area2(apex, portalLeft, l) <= 0f)
                {
                    if (apex == portalLeft || Area2(apex, portalRight, l) > 0f)
                    {
                        portalLeft = l;
                        leftIndex = i;
                    }
                    else
                    {
                        if (result[result.Count - 1] != portalRight)
                        {
                            result.Add(portalRight);
                        }
                        apex = portalRight;
                        apexIndex = rightIndex;
                        portalLeft = apex;
                        portalRight = apex;
                        leftIndex = apexIndex;
                        rightIndex = apexIndex;
                        i = apexIndex;
                        continue;
                    }
                }
            }
            if (result[result.Count - 1] != end)
            {
                result.Add(end);
            }
            points.Clear();
            points.AddRange(result);
        }

        /// <summary>Twice the signed area of the triangle abc in XZ (positive: c left of ab).</summary>
        private static float Area2(Vector3 a, Vector3 b, Vector3 c)
        {
            return (b.x - a.x) * (c.z - a.z) - (c.x - a.x) * (b.z - a.z);
        }
    }

    /// <summary>Moves each corner of the path by radius away from the inside of its turn.</summary>
    public class RadiusModifier : MonoModifier
    {
        public float radius = 1f;

        public override ModifierData input
        {
            get { return ModifierData.Vector; }
        }

        public override ModifierData output
        {
            get { return ModifierData.VectorPath; }
        }

        public override void Apply(Path p, ModifierData source)
        {
            List<Vector3> points = p.vectorPath;
            if (points == null || points.Count < 3 || radius <= 0f)
            {
                return;
            }
            Vector3[] original = points.ToArray();
            for (int i = 1; i < original.Length - 1; i++)
            {
                Vector3 toPrev = (original[i - 1] - original[i]).normalized;
                Vector3 toNext = (original[i + 1] - original[i]).normalized;
                Vector3 inside = toPrev + toNext;
                if (inside.sqrMagnitude < 1e-6f)
                {
                    continue;
                }
                points[i] = original[i] - inside.normalized * radius;
            }
        }
    }
}

/// <summary>Starts paths for its object and runs them through its modifiers.</summary>
public class Seeker : MonoBehaviour
{
    public StartEndModifier startEndModifier = new StartEndModifier();

    protected Path path;
    private OnPathDelegate m_callback;

    /// <summary>True when no path is being searched.</summary>
    public bool IsDone()
    {
        return path == null || path.IsDone();
    }

    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
    {
        return StartPath(ABPath.Construct(start, end, null), callback);
    }

    /// <summary>
    /// Starts p; a path that this seeker started before and that is still searching is
    /// dropped without a callback.
    /// </summary>
    public Path StartPath(Path p, OnPathDelegate callback)
    {
        if (path != null && !path.IsDone())
        {
            path.Error();
            path.LogError("Canceled path because a new one was requested");
        }
        path = p;
        m_callback = callback;
        p.callback += OnPathComplete;
        AstarPath.StartPath(p);
        return p;
    }

    private void OnPathComplete(Path p)
    {
        if (p != path)
        {
            return;
        }
        if (!p.error)
        {
            startEndModifier.Apply(p);
            MonoModifier[] modifiers = GetComponents<MonoModifier>();
            System.Array.Sort(modifiers, (a, b) => b.Priority.CompareTo(a.Priority));
            for (int i = 0; i < modifiers.Length; i++)
            {
                if (modifiers[i].enabled)
                {
                    modifiers[i].Apply(p, ModifierData.All);
                }
            }
        }
        OnPathDelegate callback = m_callback;
        m_callback = null;
        if (callback != null)
        {
            callback(p);
        }
    }
}
