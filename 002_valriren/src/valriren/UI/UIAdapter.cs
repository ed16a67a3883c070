/*
 * Fits a UI root to the screen by scaling it against a 1334x750 design size. It can also push the
 * root along z by the UI camera's offset from the configured design camera depth. Adapte runs once
 * in Awake or Start, depending on m_execute, and can also be called directly. It does nothing
 * until both the UI camera and the UI root exist.
 */
using UnityEngine;

namespace valriren.UI
{
    public class UIAdapter : MonoBehaviour
    {
        public AdapteMode m_execute = AdapteMode.OnAwake;
        public AdapteOrder m_order = AdapteOrder.Default;
        public bool m_CameraPosition = false;
        public bool m_ScaleToDesign = true;
        Vector2 mDesignSize = new Vector2(1334, 750);

        #region 脚本逻辑
        void Awake()
        {
            if (m_execute == AdapteMode.OnAwake)
            {
                Adapte();
                return;
            }
		}

        void Start()
        {
            if (m_execute == AdapteMode.OnStart)
            {
                Adapte();
                return;
            }
        }
        #endregion

        public void Adapte()
        {
            if (UICamera.mainCamera == null || UtilUI.Root == null)
            {
                return;
            }

            // Get the UI camera
            Camera cam = UICamera.mainCamera;

            if (m_ScaleToDesign)
            {
                // Current screen resolution
                float width = UtilUI.resolutionWidth;
                float height = UtilUI.resolutionHeight;

                // Fit to the screen by the design aspect ratio
                if (m_order == AdapteOrder.Default)
                {
                    // In Default mode the scale is the smaller ratio of the two aspects, so it
                    // never exceeds 1. A 1024x768 screen (1.333) against the design's 1.779 fits
                    // width: 750*1024/(1334*768) gives about 0.75. A 2436x1125 screen (2.165) fits
                    // height: 1334*1125/(750*2436) gives about 0.82.
                    float aspectRatio = width / height;
                    float screenRatio = mDesignSize.x / mDesignSize.y;

                    // Design is at least as wide as the screen -- fit width
                    if (screenRatio >= aspectRatio)
                    {
                        float xScale = mDesignSize.y * width / (mDesignSize.x * height);
                        transform.localScale = new Vector3(xScale, xScale, xScale);
                    }
                    else
                    {
                        // Otherwise fit height
                        float yScale = mDesignSize.x * height / (mDesignSize.y * width);
                        transform.localScale = new Vector3(yScale, yScale, yScale);
                    }
                }
                // Adjust by width
                else if (m_order == AdapteOrder.Width)
                {
                    // Width and Height modes apply their formula unconditionally, so the result
                    // can exceed 1, unlike in Default mode.
                    float xScale = mDesignSize.y * width / (mDesignSize.x * height);
                    transform.localScale = new Vector3(xScale, xScale, xScale);
                }
                // Adjust by height
                else if (m_order == AdapteOrder.Height)
                {
                    float yScale = mDesignSize.x * height / (mDesignSize.y * width);
                    transform.localScale = new Vector3(yScale, yScale, yScale);
                }
            }

            if (m_CameraPosition)
            {
                // A depth difference under 10 in either direction leaves the position alone.
                // Because this return comes after scaling, any scale already set is kept.
                float d = cam.transform.localPosition.z - SiegeConfig.PhoneDesignCameraZ;
                if (Mathf.Abs(d) < 10.0f)
                {
                    return;
                }

                // Offset by the camera's depth difference
                Vector3 l = transform.localPosition;
                // Only z changes; it is set to the difference itself, not added to the current z.
                l.z = d;
                transform.localPosition = l;
            }
        }
    }
}
