using valriren;
using UnityEngine;
using Pathfinding;

namespace valriren
{
    public class DynamicObstacleComponent : MonoBehaviour
    {
        /// <summary>
        /// The body is empty, so calling this has no effect on the node.
        /// </summary>
        public void setObstacle(GridNode node, bool isObstacle)
        {

        }
    }
}
