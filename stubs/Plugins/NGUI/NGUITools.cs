// Stand-in for NGUI's NGUITools, NGUIMath and RealTime: the object helpers do their work on the engine stand-in; sound plays nothing.
using UnityEngine;

public static class NGUITools
{
    static bool mSoundOn = true;

    public static bool isSoundOn
    {
        get { return mSoundOn; }
        set { mSoundOn = value; }
    }

    /// <summary>
    /// No sound is played.
    /// </summary>
    public static void PlaySound(AudioClip clip)
    {
    }

    public static void PlaySound(AudioClip clip, float volume)
    {
    }

    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        return comp;
    }

    /// <summary>
    /// A new empty child, at the parent's origin and on its layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>
    /// A copy of the prefab as child of the parent, at its origin and on its layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>
    /// Destroys every child (at the end of the frame, as Destroy does).
    /// </summary>
    public static void DestroyChildren(Transform t)
    {
        for (int i = t.childCount - 1; i >= 0; --i)
        {
            Object.Destroy(t.GetChild(i).gameObject);
        }
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            SetLayer(t.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// The component on the object or the nearest one above it.
    /// </summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
        {
            return null;
        }
        Transform t = go.transform;
        while (t != null)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
            t = t.parent;
        }
        return null;
    }

    /// <summary>
    /// The main camera if it draws the layer, else the first camera that does.
    /// </summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int layerMask = 1 << layer;
        Camera cam = Camera.main;
        if (cam != null && (cam.cullingMask & layerMask) != 0)
        {
            return cam;
        }
        Camera[] cameras = Object.FindObjectsOfType<Camera>();
        for (int i = 0; i < cameras.Length; ++i)
        {
            if ((cameras[i].cullingMask & layerMask) != 0)
            {
                return cameras[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The corners of the camera's view (bottom left, top left, top right, bottom right) halfway between
    /// its near and far planes.
    /// </summary>
    public static Vector3[] GetWorldCorners(Camera cam)
    {
        float depth = Mathf.Lerp(cam.nearClipPlane, cam.farClipPlane, 0.5f);
        return new Vector3[]
        {
            cam.ViewportToWorldPoint(new Vector3(0f, 0f, depth)),
            cam.ViewportToWorldPoint(new Vector3(0f, 1f, depth)),
            cam.ViewportToWorldPoint(new Vector3(1f, 1f, depth)),
            cam.ViewportToWorldPoint(new Vector3(1f, 0f, depth)),
        };
    }
}

public static class NGUIMath
{
    /// <summary>
    /// The angle brought into -180..180.
    /// </summary>
    public static float WrapAngle(float angle)
    {
        while (angle > 180f)
        {
            angle -= 360f;
        }
        while (angle < -180f)
        {
            angle += 360f;
        }
        return angle;
    }

    /// <summary>
    /// The world box around every widget under the transform (an empty box at its position if none).
    /// </summary>
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0)
        {
            return new Bounds(trans.position, Vector3.zero);
        }
        Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        for (int i = 0; i < widgets.Length; ++i)
        {
            Vector3[] corners = widgets[i].worldCorners;
            for (int j = 0; j < 4; ++j)
            {
                vMin = Vector3.Min(vMin, corners[j]);
                vMax = Vector3.Max(vMax, corners[j]);
            }
        }
        Bounds b = new Bounds(vMin, Vector3.zero);
        b.Encapsulate(vMax);
        return b;
    }
}

public class RealTime : MonoBehaviour
{
    /// <summary>
    /// The frame's time, not scaled by Time.timeScale.
    /// </summary>
    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }
}
