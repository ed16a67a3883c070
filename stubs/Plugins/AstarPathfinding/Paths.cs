// Stand-in for A* Pathfinding's paths (Path, ABPath, PathPool, NNConstraint, NNInfo): the state and steps of an A* search from a start point to an end point over the graph nodes.
using System.Collections.Generic;
using Pathfinding.Util;
using UnityEngine;

/// <summary>How much AstarPath logs about finished paths.</summary>
public enum PathLog
{
    None,
    Normal,
    Heavy,
    InGame,
    OnlyErrors
}

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public enum PathCompleteState
    {
        NotCalculated = 0,
        Error = 1,
        Complete = 2,
        Partial = 3
    }

    public abstract class Path
    {
        private PathCompleteState m_completeState;
        private List<object> m_claimed = new List<object>();
        private string m_errorLog = "";

        public PathHandler pathHandler;
        public OnPathDelegate callback;
        public List<GraphNode> path;
        public List<Vector3> vectorPath;
        public PathNode currentR;
        public int searchedNodes;
        /// <summary>Bit mask of the tags that the path may cross.</summary>
        public int enabledTags = -1;
        public NNConstraint nnConstraint = PathNNConstraint.Default;
        public Int3 hTarget;
        public GraphNode hTargetNode;
        public bool recycled;

        public PathCompleteState CompleteState
        {
            get { return m_completeState; }
            set { m_completeState = value; }
        }

        public bool error
        {
            get { return m_completeState == PathCompleteState.Error; }
        }

        public string errorLog
        {
            get { return m_errorLog; }
        }

        /// <summary>True once the search has finished, with or without a result.</summary>
        public bool IsDone()
        {
            return m_completeState != PathCompleteState.NotCalculated;
        }

        public virtual void Reset()
        {
            m_completeState = PathCompleteState.NotCalculated;
            m_claimed.Clear();
            m_errorLog = "";
            pathHandler = null;
            callback = null;
            path = ListPool<GraphNode>.Claim();
            vectorPath = ListPool<Vector3>.Claim();
            currentR = null;
            searchedNodes = 0;
            enabledTags = -1;
            nnConstraint = PathNNConstraint.Default;
            hTarget = Int3.zero;
            hTargetNode = null;
        }

        public virtual void Prepare()
        {
        }

        /// <summary>Opens the start node; runs after Prepare.</summary>
        public virtual void Initialize()
        {
        }

        /// <summary>Searches until the path completes or targetTick passes.</summary>
        public abstract void CalculateStep(long targetTick);

        /// <summary>Clears the marks that the search left on nodes.</summary>
        public virtual void Cleanup()
        {
        }

        protected abstract void Recycle();

        public void Error()
        {
            m_completeState = PathCompleteState.Error;
        }

        public void LogError(string msg)
        {
            m_errorLog += msg;
            if (AstarPath.active != null && AstarPath.active.logPathResults != PathLog.None)
            {
                Debug.LogWarning(msg);
            }
        }

        /// <summary>Keeps the path from going back to its pool until o releases it.</summary>
        public void Claim(object o)
        {
            // If o already holds a claim, this stub adds it again, so it must then be released
            // once per claim. The library throws an ArgumentException when the same object claims
            // a path twice.
            m_claimed.Add(o);
        }

        /// <summary>Gives up o's claim; the last release returns the path to its pool.</summary>
        public void Release(object o)
        {
            // An object that holds no claim is silently ignored here. The library throws an
            // ArgumentException when a path is released by an object that has not claimed it.
            if (!m_claimed.Remove(o))
            {
                return;
            }
            if (m_claimed.Count == 0)
            {
                ListPool<GraphNode>.Release(path);
                ListPool<Vector3>.Release(vectorPath);
                path = null;
                vectorPath = null;
                Recycle();
            }
        }

        public bool CanTraverse(GraphNode node)
        {
            return node.Walkable && ((enabledTags >> (int)node.Tag) & 1) != 0;
        }

        public uint GetTraversalCost(GraphNode node)
        {
            // This stub uses only the node's own penalty. The library's path also adds the penalty
            // set for the node's tag.
            return node.Penalty;
        }

        /// <summary>Straight-line cost from the node to the heuristic target.</summary>
        public uint CalculateHScore(GraphNode node)
        {
            // This stub always uses the straight-line cost distance. The library uses the
            // heuristic chosen on AstarPath (Euclidean, Manhattan, diagonal or none) and scales it
            // by heuristicScale.
            return (uint)(hTarget - node.position).costMagnitude;
        }

        public virtual uint GetConnectionSpecialCost(GraphNode a, GraphNode b, uint currentCost)
        {
            return currentCost;
        }

        /// <summary>Fills path and vectorPath with the nodes from the start to from.</summary>
        protected virtual void Trace(PathNode from)
        {
            path.Clear();
            vectorPath.Clear();
            for (PathNode c = from; c != null; c = c.parent)
            {
                path.Add(c.node);
            }
            path.Reverse();
            for (int i = 0; i < path.Count; i++)
            {
                vectorPath.Add(path[i].position);
            }
        }

        /// <summary>Calls the callback of a finished path.</summary>
        public void ReturnPath()
        {
            if (callback != null)
            {
                callback(this);
            }
        }
    }

    /// <summary>A path from a start point to an end point.</summary>
    public class ABPath : Path
    {
        public GraphNode startNode;
        public GraphNode endNode;
        public GraphNode startHint;
        public GraphNode endHint;
        public Vector3 originalStartPoint;
        public Vector3 originalEndPoint;
        public Vector3 startPoint;
        public Vector3 endPoint;
        public Int3 startIntPoint;
        public Int3 endIntPoint;
        public bool hasEndPoint = true;
        /// <summary>When the target cannot be reached, return the path to the nearest node found.</summary>
        public bool calculatePartial;
        public PathNode partialBestTarget;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            ABPath p = PathPool<ABPath>.GetPath();
            p.Setup(start, end, callback);
            return p;
        }

        protected void Setup(Vector3 start, Vector3 end, OnPathDelegate callbackDelegate)
        {
            callback = callbackDelegate;
            UpdateStartEnd(start, end);
        }

        protected void UpdateStartEnd(Vector3 start, Vector3 end)
        {
            originalStartPoint = start;
            originalEndPoint = end;
            startPoint = start;
            endPoint = end;
            startIntPoint = (Int3)start;
            endIntPoint = (Int3)end;
        }

        public override void Reset()
        {
            base.Reset();
            startNode = null;
            endNode = null;
            startHint = null;
            endHint = null;
            originalStartPoint = Vector3.zero;
            originalEndPoint = Vector3.zero;
            startPoint = Vector3.zero;
            endPoint = Vector3.zero;
            startIntPoint = Int3.zero;
            endIntPoint = Int3.zero;
            hasEndPoint = true;
            calculatePartial = false;
            partialBestTarget = null;
        }

        protected override void Recycle()
        {
            PathPool<ABPath>.Recycle(this);
        }

        /// <summary>Only grid graphs have this case, and none is built here.</summary>
        protected virtual bool EndPointGridGraphSpecialCase(GraphNode closestWalkableEndNode)
        {
            return false;
        }

        /// <summary>Finds the start and end nodes and marks the end node as the target.</summary>
        public override void Prepare()
        {
            nnConstraint.tags = enabledTags;
            NNInfo startInfo = AstarPath.active.GetNearest(startPoint, nnConstraint, startHint);
            PathNNConstraint pathConstraint = nnConstraint as PathNNConstraint;
            if (pathConstraint != null)
            {
                pathConstraint.SetStart(startInfo.node);
            }
            startPoint = startInfo.clampedPosition;
            startIntPoint = (Int3)startPoint;
            startNode = startInfo.node;
            if (startNode == null || !startNode.Walkable)
            {
                Error();
                LogError("Couldn't find a walkable node close to the start point");
                return;
            }
            if (!hasEndPoint)
            {
                return;
            }

            NNInfo endInfo = AstarPath.active.GetNearest(endPoint, nnConstraint, endHint);
            endPoint = endInfo.clampedPosition;
            endIntPoint = (Int3)endPoint;
            endNode = endInfo.node;
            if (endNode == null || !endNode.Walkable)
            {
                Error();
                LogError("Couldn't find a walkable node close to the end point");
                return;
            }
            if (startNode.Area != endNode.Area)
            {
                Error();
                LogError("There is no valid path to the target (start area: " + startNode.Area + ", target area: " + endNode.Area + ")");
                return;
            }
            hTarget = endIntPoint;
            hTargetNode = endNode;
            pathHandler.GetPathNode(endNode).flag1 = true;
        }

        public override void Initialize()
        {
            if (startNode != null)
            {
                pathHandler.GetPathNode(startNode).flag2 = true;
            }
            if (endNode != null)
            {
                pathHandler.GetPathNode(endNode).flag2 = true;
            }

            if (hasEndPoint && startNode == endNode)
            {
                PathNode endNodeR = pathHandler.GetPathNode(endNode);
                endNodeR.node = endNode;
                endNodeR.parent = null;
                endNodeR.H = 0;
                endNodeR.G = 0;
                Trace(endNodeR);
                CompleteState = PathCompleteState.Complete;
                return;
            }

            PathNode startRNode = pathHandler.GetPathNode(startNode);
            startRNode.node = startNode;
            startRNode.pathID = pathHandler.PathID;
            startRNode.parent = null;
            startRNode.cost = 0;
            startRNode.G = GetTraversalCost(startNode);
            startRNode.H = CalculateHScore(startNode);
            startNode.Open(this, startRNode, pathHandler);
            searchedNodes++;
            partialBestTarget = startRNode;

            if (pathHandler.HeapEmpty())
            {
                if (calculatePartial)
                {
                    CompleteState = PathCompleteState.Partial;
                    Trace(partialBestTarget);
                }
                else
                {
                    Error();
                    LogError("No open points, the start node didn't open any nodes");
                }
                return;
            }
            currentR = pathHandler.PopNode();
        }

        public override void Cleanup()
        {
            if (startNode != null)
            {
                pathHandler.GetPathNode(startNode).flag2 = false;
            }
            if (endNode != null)
            {
                PathNode endR = pathHandler.GetPathNode(endNode);
                endR.flag1 = false;
                endR.flag2 = false;
            }
        }

        /// <summary>Plain A*: pops the lowest F node until the target (flag1) comes up.</summary>
        public override void CalculateStep(long targetTick)
        {
            // targetTick is never checked, so the whole search runs in one call. The library's
            // CalculateStep returns once the current time passes targetTick and carries on at the
            // next call.
            while (CompleteState == PathCompleteState.NotCalculated)
            {
                searchedNodes++;
                if (currentR.flag1)
                {
                    CompleteState = PathCompleteState.Complete;
                    break;
                }
                if (currentR.H < partialBestTarget.H)
                {
                    partialBestTarget = currentR;
                }
                currentR.node.Open(this, currentR, pathHandler);
                if (pathHandler.HeapEmpty())
                {
                    Error();
                    LogError("Searched whole area but could not find target");
                    return;
                }
                currentR = pathHandler.PopNode();
            }

            if (CompleteState == PathCompleteState.Complete)
            {
                Trace(currentR);
            }
            else if (calculatePartial && partialBestTarget != null)
            {
                CompleteState = PathCompleteState.Partial;
                Trace(partialBestTarget);
            }
        }

        /// <summary>
        /// Costs of connections from the start node or into the end node are scaled to the part
        /// of the connection between the actual start/end point and the other node.
        /// </summary>
        public override uint GetConnectionSpecialCost(GraphNode a, GraphNode b, uint currentCost)
        {
            if (startNode == null || endNode == null)
            {
                return currentCost;
            }
            double scale = currentCost * 1.0 / (a.position - b.position).costMagnitude;
            if (a == startNode)
            {
                return (uint)((startIntPoint - (b == endNode ? endIntPoint : b.position)).costMagnitude * scale);
            }
            if (b == startNode)
            {
                return (uint)((startIntPoint - (a == endNode ? endIntPoint : a.position)).costMagnitude * scale);
            }
            if (a == endNode)
            {
                return (uint)((endIntPoint - b.position).costMagnitude * scale);
            }
            if (b == endNode)
            {
                return (uint)((endIntPoint - a.position).costMagnitude * scale);
            }
            return currentCost;
        }

        /// <summary>The node path, with the start and end points in place of the first and last node positions.</summary>
        protected override void Trace(PathNode from)
        {
            base.Trace(from);
            if (vectorPath.Count > 0)
            {
                vectorPath[0] = startPoint;
                vectorPath[vectorPath.Count - 1] = endPoint;
                if (vectorPath.Count == 1)
                {
                    vectorPath.Add(endPoint);
                }
            }
        }
    }

    /// <summary>Reuses paths of one type.</summary>
    public static class PathPool<T> where T : Path, new()
    {
        private static Stack<T> s_pool = new Stack<T>();

        public static T GetPath()
        {
            T result = s_pool.Count > 0 ? s_pool.Pop() : new T();
            result.recycled = false;
            result.Reset();
            return result;
        }

        public static void Recycle(T path)
        {
            path.recycled = true;
            s_pool.Push(path);
        }
    }

    /// <summary>Which nodes a nearest-node query may return.</summary>
    public class NNConstraint
    {
        public int graphMask = -1;
        public bool constrainArea;
        public int area = -1;
        public bool constrainWalkability = true;
        public bool walkable = true;
        public bool constrainTags = true;
        public int tags = -1;
        /// <summary>Limit the distance to AstarPath.maxNearestNodeDistance.</summary>
        public bool constrainDistance = true;

        public static NNConstraint Default
        {
            get { return new NNConstraint(); }
        }

        public static NNConstraint None
        {
            get
            {
                NNConstraint n = new NNConstraint();
                n.constrainWalkability = false;
                n.constrainArea = false;
                n.constrainTags = false;
                n.constrainDistance = false;
                n.graphMask = -1;
                return n;
            }
        }

        public virtual bool SuitableGraph(int graphIndex, NavGraph graph)
        {
            return ((graphMask >> graphIndex) & 1) != 0;
        }

        public virtual bool Suitable(GraphNode node)
        {
            if (constrainWalkability && node.Walkable != walkable)
            {
                return false;
            }
            if (constrainArea && area >= 0 && node.Area != area)
            {
                return false;
            }
            if (constrainTags && ((tags >> (int)node.Tag) & 1) == 0)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>A path's constraint: after SetStart it can keep the end in the start's area.</summary>
    public class PathNNConstraint : NNConstraint
    {
        public static new PathNNConstraint Default
        {
            get
            {
                PathNNConstraint n = new PathNNConstraint();
                n.constrainArea = true;
                return n;
            }
        }

        public virtual void SetStart(GraphNode node)
        {
            if (node != null)
            {
                area = (int)node.Area;
            }
            else
            {
                constrainArea = false;
            }
        }
    }

    /// <summary>
    /// A path constraint that also wants room for a unit of the given radius: a triangle that is
    /// not surrounded on all sides must have every shared edge longer than twice the radius.
    /// </summary>
    public class RadiusNNConstraint : PathNNConstraint
    {
        public float radius;

        public static new RadiusNNConstraint Default
        {
            get
            {
                RadiusNNConstraint n = new RadiusNNConstraint();
                n.constrainArea = true;
                return n;
            }
        }

        public override bool Suitable(GraphNode node)
        {
            if (!base.Suitable(node))
            {
                return false;
            }
            TriangleMeshNode tri = node as TriangleMeshNode;
            if (tri == null || tri.connections == null || tri.connections.Length == 3 || radius <= 0f)
            {
                return true;
            }
            for (int i = 0; i < tri.connections.Length; i++)
            {
                int edge = tri.SharedEdge(tri.connections[i]);
                if (edge < 0)
                {
                    continue;
                }
                Vector3 a = tri.GetVertex(edge);
                Vector3 b = tri.GetVertex((edge + 1) % 3);
                if (Vector3.Distance(a, b) <= 2 * radius)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>The result of a nearest-node query.</summary>
    public struct NNInfo
    {
        public GraphNode node;
        /// <summary>The query point moved onto the node.</summary>
        public Vector3 clampedPosition;

        public NNInfo(GraphNode node)
        {
            this.node = node;
            clampedPosition = node != null ? node.position : Vector3.zero;
        }
    }
}
