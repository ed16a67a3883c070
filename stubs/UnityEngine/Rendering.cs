// Stand-in for Unity's renderers, materials, shaders and Graphics: keeps the values set on them; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public bool isSupported = true;

        /// <summary>A shader object of that name (the stand-in has every shader).</summary>
        public static Shader Find(string name)
        {
            var shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public int renderQueue = -1;
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        /// <summary>A copy with the same shader and property values.</summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            m_floats = new Dictionary<string, float>(source.m_floats);
            m_colors = new Dictionary<string, Color>(source.m_colors);
            m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
            m_textures = new Dictionary<string, Texture>(source.m_textures);
            m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
            m_scales = new Dictionary<string, Vector2>(source.m_scales);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Vector2 mainTextureOffset
        {
            get
            {
                Vector2 value;
                return m_offsets.TryGetValue("_MainTex", out value) ? value : Vector2.zero;
            }
            set { SetTextureOffset("_MainTex", value); }
        }

        public Vector2 mainTextureScale
        {
            get
            {
                Vector2 value;
                return m_scales.TryGetValue("_MainTex", out value) ? value : Vector2.one;
            }
            set { SetTextureScale("_MainTex", value); }
        }

        /// <summary>True when a value of that name has been set on the material.</summary>
        public bool HasProperty(string propertyName)
        {
            // Unity asks the material's shader instead, so there a property that the shader
            // declares counts even when it was never set; here only set values count, and offsets
            // and scales set alone do not count either.
            return m_floats.ContainsKey(propertyName) || m_colors.ContainsKey(propertyName)
                || m_vectors.ContainsKey(propertyName) || m_textures.ContainsKey(propertyName);
        }

        public void SetFloat(string propertyName, float value)
        {
            m_floats[propertyName] = value;
        }

        public void SetColor(string propertyName, Color value)
        {
            m_colors[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            Color value;
            return m_colors.TryGetValue(propertyName, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetVector(string propertyName, Vector4 value)
        {
            m_vectors[propertyName] = value;
        }

        public void SetTexture(string propertyName, Texture value)
        {
            m_textures[propertyName] = value;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture value;
            return m_textures.TryGetValue(propertyName, out value) ? value : null;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            m_offsets[propertyName] = offset;
        }

        public void SetTextureScale(string propertyName, Vector2 scale)
        {
            m_scales[propertyName] = scale;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// The name and the ID are separate fields here, so setting one leaves the other as it was;
        /// in Unity both describe the same sorting layer and change together.
        /// </summary>
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public int sortingOrder;
        private Material m_sharedMaterial;
        [System.NonSerialized]
        private bool m_instanced;

        public Material sharedMaterial
        {
            get { return m_sharedMaterial; }
            set { m_sharedMaterial = value; }
        }

        /// <summary>This renderer's own copy of its material, made on first use as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!m_instanced && m_sharedMaterial != null)
                {
                    Material copy = new Material(m_sharedMaterial);
                    copy.name = m_sharedMaterial.name + " (Instance)";
                    m_sharedMaterial = copy;
                    m_instanced = true;
                }
                return m_sharedMaterial;
            }
            set
            {
                m_sharedMaterial = value;
                m_instanced = true;
            }
        }

        /// <summary>The world box of the mesh that a MeshFilter beside it holds, else a point at the position.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter != null && filter.mesh.vertexCount > 0)
                {
                    return Collider.WorldBounds(transform, filter.mesh.bounds);
                }
                // A LineRenderer or TrailRenderer also ends here and gets a zero-size box at its
                // transform, while in Unity their bounds enclose the drawn line or trail.
                return new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_positions = new Vector3[2];
        private float m_startWidth = 1f;
        private float m_endWidth = 1f;
        private Color m_startColor = Color.white;
        private Color m_endColor = Color.white;

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref m_positions, count);
        }

        /// <summary>Keeps the position; an index outside the vertex count is ignored.</summary>
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_positions.Length)
            {
                m_positions[index] = position;
            }
        }

        public void SetWidth(float start, float end)
        {
            m_startWidth = start;
            m_endWidth = end;
        }

        public void SetColors(Color start, Color end)
        {
            m_startColor = start;
            m_endColor = end;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
