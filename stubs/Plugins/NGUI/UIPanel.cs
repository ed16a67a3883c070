// Stand-in for NGUI's UIPanel: keeps its depth, alpha and clip region; draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public delegate void OnClippingMoved(UIPanel panel);

    /// <summary>
    /// The enabled panels.
    /// </summary>
    public static List<UIPanel> list = new List<UIPanel>();

    public OnClippingMoved onClipMove;

    float mAlpha = 1f;
    int mDepth = 0;
    Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    Vector2 mClipOffset = Vector2.zero;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>
    /// Centre (x, y) and size (z, w) of the clipped area in local space.
    /// </summary>
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (mClipOffset != value)
            {
                mClipOffset = value;
                if (onClipMove != null)
                {
                    onClipMove(this);
                }
            }
        }
    }

    /// <summary>
    /// One more than the highest depth of the enabled panels.
    /// </summary>
    public static int nextUnusedDepth
    {
        get
        {
            int highest = int.MinValue;
            for (int i = 0; i < list.Count; ++i)
            {
                highest = Mathf.Max(highest, list[i].depth);
            }
            return (highest == int.MinValue) ? 0 : highest + 1;
        }
    }

    /// <summary>
    /// Bottom left, top left, top right and bottom right of the clipped area in world space.
    /// </summary>
    public Vector3[] worldCorners
    {
        get
        {
            float x0 = mClipOffset.x + mClipRange.x - 0.5f * mClipRange.z;
            float y0 = mClipOffset.y + mClipRange.y - 0.5f * mClipRange.w;
            float x1 = x0 + mClipRange.z;
            float y1 = y0 + mClipRange.w;
            Transform t = transform;
            return new Vector3[]
            {
                t.TransformPoint(new Vector3(x0, y0, 0f)),
                t.TransformPoint(new Vector3(x0, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y0, 0f)),
            };
        }
    }

    protected virtual void OnEnable()
    {
        list.Add(this);
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }
}
