/*
 * Gathers the pathfinding layer's shared vocabulary: option enums, node-visiting callbacks,
 * capability interfaces a graph may implement, and plain data structs for avoidance lines and
 * voxel output. None of these types carries logic; implementers of each interface supply the
 * behavior. The interfaces split graph features apart, so a graph can offer line casts without
 * also offering area updates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public enum ColliderType
    {
        Sphere = 0,
        Capsule = 1,
        Ray = 2
    }

    public delegate void GraphNodeDelegate(GraphNode node);

    /// <summary>
    /// Same as GraphNodeDelegate but returns a bool, which an enumerator such as INavmesh.GetNodes
    /// can act on for each node.
    /// </summary>
    public delegate bool GraphNodeDelegateCancelable(GraphNode node);

    public enum HeuristicOptimizationMode
    {
        None = 0,
        Random = 1,
        RandomSpreadOut = 2,
        Custom = 3
    }

    public interface IFunnelGraph
    {
        void BuildFunnelCorridor(List<GraphNode> path, int sIndex, int eIndex, List<Vector3> left, List<Vector3> right);
        void AddPortal(GraphNode n1, GraphNode n2, List<Vector3> left, List<Vector3> right);
    }

    public interface INavmesh
    {
        void GetNodes(GraphNodeDelegateCancelable del);
    }

    public interface IRaycastableGraph
    {
        bool Linecast(Vector3 start, Vector3 end);
        bool Linecast(Vector3 start, Vector3 end, GraphNode hint);
        bool Linecast(Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit);
        bool Linecast(Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit, List<GraphNode> trace);
    }

    public interface IUpdatableGraph
    {
        void UpdateArea(GraphUpdateObject o);
        void UpdateAreaInit(GraphUpdateObject o);
        GraphUpdateThreading CanUpdateAsync(GraphUpdateObject o);
    }

    public interface IWorkItemContext
    {
        void QueueFloodFill();
        void EnsureValidFloodFill();
    }

    public enum NumNeighbours
    {
        Four = 0,
        /// <summary>
        /// Six is numbered after Eight, so the values do not follow the neighbour count; compare
        /// against the names, not the numbers.
        /// </summary>
        Eight = 1,
        Six = 2
    }

    public enum RayDirection
    {
        Up = 0,
        Down = 1,
        Both = 2
    }
}

namespace Pathfinding.RVO
{
    public struct Line
    {
        public Vector2 point;
        public Vector2 dir;
    }
}

namespace Pathfinding.Util
{
    public interface IAstarPooledObject
    {
        void OnEnterPool();
    }
}

namespace Pathfinding.Voxels
{
    public struct VoxelContour
    {
        public int nverts;
        public int[] verts;
        public int[] rverts;
        public int reg;
        public int area;
    }

    public struct VoxelMesh
    {
        public Int3[] verts;
        public int[] tris;
    }
}
