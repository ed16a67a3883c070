// Stand-in for Unity's Mesh and MeshFilter: keeps the mesh data and works out its bounds; uploads nothing.
namespace UnityEngine
{
    public enum PrimitiveType
    {
        Cube = 3
    }

    public class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector2[] m_uv = new Vector2[0];
        private Color[] m_colors = new Color[0];
        private int[] m_triangles = new int[0];
        private Bounds m_bounds;

        /// <summary>Setting the vertices also recalculates the bounds, as in Unity.</summary>
        public Vector3[] vertices
        {
            get { return m_vertices; }
            set
            {
                m_vertices = value;
                RecalculateBounds();
            }
        }

        public Vector2[] uv
        {
            get { return m_uv; }
            set { m_uv = value; }
        }

        public Color[] colors
        {
            get { return m_colors; }
            set { m_colors = value; }
        }

        public int[] triangles
        {
            get { return m_triangles; }
            set { m_triangles = value; }
        }

        public int vertexCount
        {
            get { return m_vertices.Length; }
        }

        internal Bounds bounds
        {
            get { return m_bounds; }
        }

        /// <summary>The box around the vertices.</summary>
        private void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                m_bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = m_vertices[0];
            Vector3 max = m_vertices[0];
            foreach (Vector3 v in m_vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            m_bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class MeshFilter : Component
    {
        private Mesh m_mesh;

        /// <summary>The mesh; a new empty one is made and kept when none is set, as in Unity.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_mesh == null)
                {
                    m_mesh = new Mesh();
                }
                return m_mesh;
            }
            set { m_mesh = value; }
        }
    }
}
