// Stand-in for Unity's textures: keeps their size, settings and (for Texture2D) their pixels; uploads nothing.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public class Texture : Object
    {
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
        protected int m_width;
        protected int m_height;

        public virtual int width
        {
            get { return m_width; }
        }

        public virtual int height
        {
            get { return m_height; }
        }
    }

    public class Texture2D : Texture
    {
        private readonly Color[] m_pixels;

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = new Color[width * height];
        }

        /// <summary>Keeps the pixel; coordinates outside the texture are ignored.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < m_width && y >= 0 && y < m_height)
            {
                m_pixels[y * m_width + x] = color;
            }
        }

        /// <summary>
        /// Empty in this stub; Unity's Apply uploads the pixels set so far to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        private readonly RenderTextureFormat m_format;
        private readonly int m_depth;
        public bool useMipMap;
        public bool generateMips = true;
        public int antiAliasing = 1;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_width = width;
            m_height = height;
            m_depth = depth;
            m_format = format;
        }

        /// <summary>Frees the texture's GPU copy; the stand-in holds none.</summary>
        public void Release()
        {
        }
    }
}
