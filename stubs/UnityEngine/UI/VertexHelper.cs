// Stand-in for Unity UI's VertexHelper: gathers quads and writes them into a Mesh.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> m_vertices = new List<UIVertex>();
        private readonly List<int> m_indices = new List<int>();

        /// <summary>Adds the four vertices as two triangles (0,1,2) and (2,3,0).</summary>
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_vertices.Count;
            for (int i = 0; i < 4; i++)
            {
                m_vertices.Add(verts[i]);
            }
            m_indices.AddRange(new int[] { start, start + 1, start + 2, start + 2, start + 3, start });
        }

        /// <summary>Replaces the mesh's data with the gathered vertices, colours and triangles.</summary>
        public void FillMesh(Mesh mesh)
        {
            int n = m_vertices.Count;
            var positions = new Vector3[n];
            var colors = new Color[n];
            for (int i = 0; i < n; i++)
            {
                positions[i] = m_vertices[i].position;
                colors[i] = m_vertices[i].color;
            }
            mesh.vertices = positions;
            mesh.colors = colors;
            mesh.triangles = m_indices.ToArray();
        }

        public void Dispose()
        {
            m_vertices.Clear();
            m_indices.Clear();
        }
    }
}
