/*
 * Recycles navigation mesh triangle nodes through a last-in, first-out list. Release stores a
 * node. Claim hands back the most recently released node, or builds a new one for the given
 * AstarPath when the list is empty. Print logs the pooled nodes as a warning.
 */
using System.Collections.Generic;
using Pathfinding;

namespace valriren
{
    public class TriangleNodePool
    {
        private List<TriangleMeshNode> m_listPool = new List<TriangleMeshNode>();

        public TriangleNodePool(int count)
        {
            // Capacity only pre-sizes the list; the pool still starts empty and grows past count
            // when needed.
            m_listPool.Capacity = count;
        }

        public void release(TriangleMeshNode node)
        {
            if (node == null)
            {
                return;
            }
            m_listPool.Add(node);
        }

        public TriangleMeshNode claim(AstarPath active)
        {
            TriangleMeshNode node;
            if (m_listPool.Count == 0)
            {
                node = new TriangleMeshNode(active);
                return node;
            }

            node = m_listPool[m_listPool.Count - 1];
            m_listPool.RemoveAt(m_listPool.Count - 1);
            return node;
        }

        public void print(string preStr)
        {
            string value = preStr;
            for (int i=0; i<m_listPool.Count; ++i)
            {
                value += (m_listPool[i].ToString() + " ");
            }
            UniLog.LogWarning(typeof(TriangleMeshNode).ToString() + " ListPool: " + value);
        }
    }
} // namespace valriren
