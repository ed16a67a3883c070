// Stand-in for the fog-of-war renderer switch (FOWRenderers): each frame it asks FOWSystem whether its object is visible and raises OnRenderChanged when that changes.
using System;
using UnityEngine;

public class FOWRenderers : MonoBehaviour
{
    public event Action<bool> OnRenderChanged;

    private bool m_isVisible = true;

    private void Update()
    {
        bool visible = !FOWSystem.IsInstanceExist || FOWSystem.Instance.IsVisible(transform.position);
        if (visible == m_isVisible)
        {
            return;
        }
        m_isVisible = visible;
        if (OnRenderChanged != null)
        {
            OnRenderChanged(visible);
        }
    }
}
