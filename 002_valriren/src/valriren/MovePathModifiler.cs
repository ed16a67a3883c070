/*
 * Path modifier for the rhombus grid graph. It takes the raw vector path, drops points that an
 * unblocked straight line can skip, then shifts points sideways so they keep Radius away from
 * walls, and writes the result back into the path's vectorPath. Apply does the simplifying passes,
 * radiusModifyNodes the pushing, and checkModify and ValidateLine the line tests. Work happens in
 * the static nodes list, which every instance shares. Start must have cached the first A* graph
 * before Apply runs, because the pushing step reads it.
 */
namespace valriren
{
    using UnityEngine;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Pathfinding;

    [AddComponentMenu("Pathfinding/Modifiers/MovePath Simplifier")]
    [System.Serializable]
    /** Simplifies paths by removing points that can be skipped with a straight line,
	 * then pushes the points away from obstacles by Radius. */
    public class MovePathModifiler : MonoModifier
    {
        [HideInInspector]
        public bool subdivideEveryIter;
        [HideInInspector]
        public bool useGraphRaycasting;
        public float Radius;

        static List<Vector3> nodes;
        /// <summary>
        /// More than one pass is needed because a single pass cannot drop two neighbouring points
        /// in a row, as the trace in the loop below shows.
        /// </summary>
        int iterations = 2;
        RhombusGridGraph m_graph;

        /// <summary>
        /// Reads plain vector points and hands back a vectorPath.
        /// </summary>
        public override ModifierData input { get { return ModifierData.Vector; } }
        public override ModifierData output { get { return ModifierData.VectorPath; } }

        void Start()
        {
            m_graph = AstarPath.active.graphs[0] as RhombusGridGraph;
        }

        public override void Apply(Path p, ModifierData source)
        {
            //vectorPath
            if (iterations <= 0)
            {
                return;
            }

            // The static list is reused between calls instead of being reallocated.
            if (nodes == null)
            {
                nodes = new List<Vector3>(p.vectorPath.Count);
            }
            else
            {
                nodes.Clear();
            }

            nodes.AddRange(p.vectorPath);

            int nodeCount;
            int a2;
            Vector3 p2, p3;
             
            for (int I = 0; I < iterations; I++)
            {
                // Optional subdivision, only on passes after the first. It spreads points to every
                // third slot and fills the gaps with points one and two thirds along each segment.
                if (subdivideEveryIter && I != 0)
                {
                    if (nodes.Capacity < nodes.Count * 3)
                        nodes.Capacity = nodes.Count * 3;
                    nodeCount = nodes.Count;
                    for (a2 = 0; a2 < nodeCount - 1; a2++)
                    {
                        nodes.Add(Vector3.zero);
                        nodes.Add(Vector3.zero);
                    }

                    for (a2 = nodeCount - 1; a2 > 0; a2--)
                    {
                        p2 = nodes[a2];
                        p3 = nodes[a2 + 1];
                        nodes[a2 * 3] = nodes[a2];
                        if (a2 != nodeCount - 1)
                        {
                            nodes[a2 * 3 + 1] = Vector3.Lerp(p2, p3, 0.33F);
                            nodes[a2 * 3 + 2] = Vector3.Lerp(p2, p3, 0.66F);
                        }
                    }
                }


                // Each step tests whether nodes[i] can see nodes[i+2]. If so, the middle point is
                // removed and i moves to the kept point; if not, i advances by two. For A,B,C,D
                // with A–C clear, B is removed and the loop ends at C, so A–D waits for the next
                // pass.
                for (int i = 0; i < nodes.Count - 2; i++)
                {
                    Vector3 v1 = nodes[i];
                    Vector3 v3 = nodes[i + 2];
                    Stopwatch watch = new Stopwatch();
                    watch.Start();

                    // Try to replace it with a line between v1 and v3 (a precalculated line)
                    if (ValidateLine(null, null, v1, v3))
                    {
                        nodes.RemoveAt(i + 1);
                    }
                    else
                    {
                        i++;
                    }
                    watch.Stop();
                }
            }

            // Pushing runs once, after all simplification passes, on the final point list.
            radiusModifyNodes();

            // The path's own list is refilled rather than replaced.
            p.vectorPath.Clear();
            p.vectorPath.AddRange(nodes);
        }

        private void radiusModifyNodes()
        {
            // With fewer than two points there is no segment to orient a push by.
            if (2 > nodes.Count)
            {
                return;
            }
            RhombusGridGraph graph = m_graph;
            Vector3 pre = Vector3.zero;
            Vector3 last = Vector3.zero;
            Vector3 dolt = nodes[1] - nodes[0];
            Vector3 modify = Vector3.zero;

            // The first point is probed across the first segment, along the cross product of the
            // back axis and the segment direction, which lies in the XY plane.
            checkModify(nodes[0], Vector3.Cross(Vector3.back, dolt.normalized), out modify);
            nodes[0] = modify;

            for (int i = 1; i < nodes.Count - 1; ++i)
            {
                pre = nodes[i - 1];
                last = nodes[i + 1];
                Vector3 dir1 = nodes[i] - pre;
                Vector3 dir2 = nodes[i] - last;
                // For an inner point, the two unit vectors away from its neighbours add up to a
                // direction pointing away from both, so the probe runs across the bend. The last
                // point is never moved.
                checkModify(nodes[i], dir1.normalized + dir2.normalized, out modify);
                nodes[i] = modify;
            }

            for (int i = 0; i < nodes.Count - 1; ++i)
            {
                Vector3 curNode = nodes[i];
                Vector3 nextNode = nodes[i + 1];
                Vector3 dolt_s = nextNode - curNode;
                float dis = dolt_s.magnitude;
                Vector3 dir = dolt_s.normalized;
                // Long segments are sampled every 1.5 partition widths. A 100-unit segment with
                // 30-unit spacing gives count 3 and samples at 30 and 60. At the first sample near
                // a wall, a shifted point is inserted after i, i steps onto it, and the rest of
                // that segment is not resampled.
                float test_dis = graph.tileMap.partitionSizeX * 1.5f;
                int count = Mathf.FloorToInt(dis / test_dis);
                for (int v = 1; v < count; ++v)
                {
                    Vector3 testPos = curNode + dolt_s.normalized * (test_dis * v);
                    if(checkModify(testPos, Vector3.Cross(Vector3.back,dir.normalized), out modify, true))
                    {
                        nodes.Insert(i + 1, modify);
                        i += 1;
                        break;//no loop
                    }
                }
            }
        }

        private bool checkModify(Vector3 basePos, Vector3 testDir, out Vector3 resultPos, bool recodePos = false)
        {
            // Probes Radius to both sides of basePos. Blocked on both sides, the point stays put;
            // blocked on one side, it moves Radius toward the other side; blocked on neither, it
            // stays and the method returns false. The return value tells whether any side hit a
            // wall.
            Vector3 pos1 = basePos + testDir.normalized * Radius;
            Vector3 pos2 = basePos - testDir.normalized * Radius;
            bool b1 = m_graph.Linecast(basePos, pos1);
            bool b2 = m_graph.Linecast(basePos, pos2);
            if (b1 == true)
            {
                if (b2 == true)
                {
                    resultPos = basePos;
                    return true;
                }
            }
            if (b1 == true)
            {
                resultPos = pos2;
                return true;
            }
            if (b2 == true)
            {
                resultPos = pos1;
                return true;
            }
            resultPos = basePos;
            return false;
        }

        /** Returns if \a v1 and \a v2 can be connected with a line. */
        public bool ValidateLine(GraphNode n1, GraphNode n2, Vector3 v1, Vector3 v2)
        {
            // When no nodes are given, both are looked up as the nearest graph nodes to the two
            // points.
            if (n1 == null)
            {
                NNInfo nn1 = AstarPath.active.GetNearest(v1);
                n1 = nn1.node;
                GraphNode node2 = AstarPath.active.GetNearest(v2).node;
                n2 = node2;
            }

            if (n1 != null && n2 != null)
            {
                NavGraph g1 = AstarData.GetGraph(n1);
                NavGraph g2 = AstarData.GetGraph(n2);

                // Points lying on different graphs are never joined.
                if (g1 != g2)
                {
                    return false;
                }

                if (g1 != null)
                {
					RhombusGridGraph grid = g1 as RhombusGridGraph;
                    // A blocked linecast on the rhombus grid rejects the shortcut. Missing nodes
                    // or another graph type fall through and accept it.
                    if (grid is RhombusGridGraph && grid.Linecast(v1, v2, n1))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        void OnDrawGizmos()
        {
        }
    }

}
