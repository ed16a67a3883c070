// Stand-in for 2D Toolkit's tk2dCamera, tk2dSpriteAttachPoint, tk2dTextMesh and tk2dUIItem: keep the values set on them; draw nothing and take no input.
using System.Collections.Generic;
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    public int nativeResolutionWidth = 960;
    public int nativeResolutionHeight = 640;

    float mZoomFactor = 1f;

    public float ZoomFactor
    {
        get { return mZoomFactor; }
        set { mZoomFactor = Mathf.Max(0.01f, value); }
    }

    /// <summary>
    /// The resolution drawn to: the screen's.
    /// </summary>
    public Vector2 TargetResolution
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }

    /// <summary>
    /// The native resolution in world units, centred on the camera, at one unit per pixel.
    /// </summary>
    public Rect NativeScreenExtents
    {
        get { return new Rect(-nativeResolutionWidth * 0.5f, -nativeResolutionHeight * 0.5f, nativeResolutionWidth, nativeResolutionHeight); }
    }
}

public class tk2dSpriteAttachPoint : MonoBehaviour
{
    public List<Transform> attachPoints = new List<Transform>();
}

public class tk2dTextMesh : MonoBehaviour
{
}

public class tk2dUIItem : MonoBehaviour
{
}
