/*
 * Forces the renderer's shared material into a fixed render queue in edit mode and play mode;
 * during play it applies once and then disables itself unless runOnlyOnce is cleared.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UI_RenderQueue : MonoBehaviour
{
    public UnityEngine.Renderer m_renderer;

    public int renderQueue = 30000;
    public bool runOnlyOnce = true;

    void Start()
    {
        m_renderer = gameObject.GetComponent<UnityEngine.Renderer>();
        Update();
    }

    void Update()
    {
        if (m_renderer != null && m_renderer.sharedMaterial != null)
        {
            m_renderer.sharedMaterial.renderQueue = renderQueue;
        }

        if (runOnlyOnce && Application.isPlaying)
            this.enabled = false;
    }
}
