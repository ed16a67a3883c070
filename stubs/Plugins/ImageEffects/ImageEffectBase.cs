// Stand-in for Unity Standard Assets' ImageEffectBase and TiltShiftHdr: keep their settings and material; nothing is drawn.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
    public Shader shader;

    Material m_Material;

    /// <summary>
    /// The effect's material, made from its shader on first use.
    /// </summary>
    protected Material material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = new Material(shader);
            }
            return m_Material;
        }
    }

    protected virtual void OnDisable()
    {
        if (m_Material)
        {
            DestroyImmediate(m_Material);
        }
    }
}

public class TiltShiftHdr : MonoBehaviour
{
    public float blurArea = 1f;
}
