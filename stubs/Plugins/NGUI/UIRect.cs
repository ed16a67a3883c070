// Stand-in for NGUI's UIRect: the anchors of a widget or panel; keeps the values set on them.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative = 0f;
        public int absolute = 0;
    }

    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();

    public abstract float alpha { get; set; }

    /// <summary>
    /// Anchors only move drawn rectangles; nothing is laid out here.
    /// </summary>
    public void UpdateAnchors()
    {
    }

    public void ResetAndUpdateAnchors()
    {
        UpdateAnchors();
    }
}
