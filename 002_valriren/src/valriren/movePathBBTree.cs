/*
 * Rebuilds the bounding-box tree from mesh nodes through one reused scratch array, which grows
 * only when it is too small. Both overloads clear the tree and handle zero or one node directly.
 * Otherwise they copy the nodes into the scratch array and build from its first Length entries.
 */
using Pathfinding;

using UnityEngine;

namespace valriren {
    /// <summary>
    /// 重写寻路树,防止分配内存
    /// </summary>
    public class MovePathBBTree : BBTree {
        /// <summary>
        /// Shared by both overloads; slots past the current count may still hold nodes from an
        /// earlier rebuild.
        /// </summary>
        MeshNode[] m_MeshNode = new MeshNode[10000];

        public MovePathBBTree() : base() {
        }

        public override void RebuildFrom(MeshNode[] nodes) {
            Clear();

            if (nodes.Length == 0) {
                return;
            }

            if (nodes.Length == 1) {
                GetBox(nodes[0]);
                return;
            }

            EnsureCapacity(Mathf.CeilToInt(nodes.Length * 2.1f));

            // For example, 15000 nodes replace the 10000-slot array with a 30000-slot one, so
            // slightly larger later inputs can reuse it.
            if (m_MeshNode.Length < nodes.Length) {
                m_MeshNode = new MeshNode[nodes.Length * 2];
            }

            for (int i = 0; i < nodes.Length; i++) {
                m_MeshNode[i] = nodes[i];
            }

            RebuildFromInternal(m_MeshNode, 0, nodes.Length, false);
        }

        public void RebuildFrom(MemoryUtil.VariableArray<TriangleMeshNode> nodes) {
            Clear();

            if (nodes.Length == 0) {
                return;
            }

            if (nodes.Length == 1) {
                GetBox(nodes[0]);
                return;
            }

            EnsureCapacity(Mathf.CeilToInt(nodes.Length * 2.1f));

            if (m_MeshNode.Length < nodes.Length) {
                m_MeshNode = new TriangleMeshNode[nodes.Length * 2];
            }

            for (int i = 0; i < nodes.Length; i++) {
                m_MeshNode[i] = nodes[i];
            }

            RebuildFromInternal(m_MeshNode, 0, nodes.Length, false);
        }
    }
}
