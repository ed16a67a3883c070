using Pathfinding;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The seeker of a MovePath: it plans DynamicPaths that keep the unit's radius clear of the
    /// navmesh walls.
    /// </summary>
    public class MovePathSeeker : Seeker
    {
        /// <summary>
        /// Clearance that the path keeps from walls; MovePath sets it to the unit's RVO radius.
        /// </summary>
        public float radius = 20f;

        /// <summary>
        /// Starts a DynamicPath from start to end with this seeker's radius; a path still being
        /// searched is dropped.
        /// </summary>
        public Path StartDynamicPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            DynamicPath p = DynamicPath.ConstructDynamic(start, end, null);
            p.searchRadius = radius;
            return StartPath(p, callback);
        }
    }
}
