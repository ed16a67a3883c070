using System.Collections.Generic;
using Pathfinding;
using Pathfinding.RVO;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Puts the border edges of the navmesh graphs into the RVO simulator as obstacles, so the
    /// agents keep off the walls. MovePathAstar calls OnLatePostScan after loading the graphs.
    /// </summary>
    public class MovePathRvoNavMesh : MonoBehaviour
    {
        private List<int> m_obstacles = new List<int>();
        private Simulator m_simulator;

        /// <summary>
        /// Replaces the obstacles of the last scan with the border edges of the current graphs.
        /// </summary>
        public void OnLatePostScan()
        {
            RemoveObstacles();
            if (AstarPath.active == null)
            {
                return;
            }
            RVOSimulator sim = FindObjectOfType<RVOSimulator>();
            if (sim == null)
            {
                UniLog.LogError("MovePathRvoNavMesh: no RVOSimulator in the scene");
                return;
            }
            m_simulator = sim.GetSimulator();
            NavGraph[] graphs = AstarPath.active.graphs;
            for (int g = 0; g < graphs.Length; g++)
            {
                if (graphs[g] == null)
                {
                    continue;
                }
                graphs[g].GetNodes(AddBorderEdges);
            }
        }

        /// <summary>
        /// An edge of a triangle that no connected triangle shares is a border edge.
        /// </summary>
        private bool AddBorderEdges(GraphNode node)
        {
            TriangleMeshNode tri = node as TriangleMeshNode;
            if (tri == null || !tri.Walkable)
            {
                return true;
            }
            bool[] shared = new bool[3];
            if (tri.connections != null)
            {
                for (int i = 0; i < tri.connections.Length; i++)
                {
                    int edge = tri.SharedEdge(tri.connections[i]);
                    if (edge >= 0)
                    {
                        shared[edge] = true;
                    }
                }
            }
            for (int i = 0; i < 3; i++)
            {
                if (!shared[i])
                {
                    Vector3 a = (Vector3)tri.GetVertex(i);
                    Vector3 b = (Vector3)tri.GetVertex((i + 1) % 3);
                    m_obstacles.Add(m_simulator.AddActiveObstacle(new Vector3[] { a, b }));
                }
            }
            return true;
        }

        private void RemoveObstacles()
        {
            if (m_simulator != null)
            {
                for (int i = 0; i < m_obstacles.Count; i++)
                {
                    m_simulator.RemoveActiveObstacle(m_obstacles[i]);
                }
            }
            m_obstacles.Clear();
        }

        void OnDestroy()
        {
            RemoveObstacles();
        }
    }
}
