/*
 * Spawns floating tip labels through a static instance set in Awake. ShowError and ShowInnerError
 * create a red tip prefab under this object and stack it through UI_LabelTip.Show. The Show
 * overloads convert a scene-camera world position into UI-camera space and start a drifting tip,
 * defaulting to yellow, an upward offset of 30 and 1.5 seconds. Camera references are looked up
 * lazily and kept once the UI and scene cameras are both found. The static entry points do nothing
 * while no instance exists.
 */
using UnityEngine;

namespace valriren
{
    public class UI_LabelTipManager : MonoBehaviour
    {
        /// <summary>
        /// Set by whichever manager wakes last; every static call goes through it.
        /// </summary>
        private static UI_LabelTipManager m_instance;

        private Transform mCacheTrans;
        private Transform mCacheUICamTrans;

        private Camera uiCam;
        private Camera sceneCam;
        private tk2dCamera tk2dCam;

        void Awake()
        {
            m_instance = this;
            mCacheTrans = transform;
        }

        void Start()
        {
            InitCamera();
        }

        void InitCamera()
        {
            // get ui and scene camera
            if (uiCam && sceneCam)
            {
                return;
            }
            uiCam = UICamera.mainCamera;
            sceneCam = Camera.main;

            if (Camera.main != null)
            {
                tk2dCam = Camera.main.gameObject.GetComponent<tk2dCamera>();
            }

            if (uiCam)
            {
                mCacheUICamTrans = uiCam.transform;
            }
        }

        public static UI_LabelTipManager Instance
        {
            get
            {
                return m_instance;
            }
        }

        private void ShowUI(string text, Color color)
        {
            GameObject obj = UtilUI.AddChild(mCacheTrans, SiegeConfig.UIPrefab_LabelTip, false);
            Transform trans = obj.transform;
            trans.localScale = Vector3.one;

            UI_LabelTip labeltip = obj.GetComponentInChildren<UI_LabelTip>();

            if (labeltip)
            {
                labeltip.Show(text, color);
            }
        }

        public static void ShowError(string text)
        {
            if (Instance)
            {
                Instance.ShowUI(text, Color.red);
            }
        }

        public static void ShowInnerError(string desc)
        {
            string text = "Inner Error[" + desc + "]";
            ShowError(text);
        }

        public static void Show(string text, Vector3 from)
        {
            Show(text, from, Color.yellow);
        }

        public static void Show(string text, Vector3 from, Color c)
        {
            Show(text, from, new Vector3(0, 30, 0), 1.5f, c);
        }

        public static void Show(string text, Vector3 from, Vector3 offset, float time, Color color)
        {
            if (Instance)
            {
                Instance.ShowInWorld(text, from, offset, time, color);
            }
        }

        void ShowInWorld(string text, Vector3 from, Vector3 offset, float time, Color color)
        {
            GameObject obj = UtilUI.AddChild(Instance.gameObject, SiegeConfig.UIPrefab_LabelTip, false);
            Transform trans = obj.transform;
            trans.localScale = Vector3.one;

            UI_LabelTip labeltip = obj.GetComponentInChildren<UI_LabelTip>();

            if (labeltip)
            {
                // The drift offset scales with the tk2d camera's zoom factor clamped to 0..1, so a
                // zoom of 0.5 turns an upward 30 into 15, and any zoom above 1 keeps the full 30.
                labeltip.ShowInWorld(text, PositionInWorld(from), offset * Mathf.Clamp01(tk2dCam.ZoomFactor), time, color);
            }
        }

        Vector3 PositionInWorld(Vector3 pos)
        {
            InitCamera();

            Vector3 screenPoint = sceneCam.WorldToScreenPoint(pos);
            // The depth passed to ScreenToWorldPoint is the z distance from the UI camera to this
            // manager, so the point lands on the manager's plane before z is zeroed.
            screenPoint.z = Mathf.Abs(mCacheUICamTrans.position.z - mCacheTrans.position.z);

            Vector3 v = uiCam.ScreenToWorldPoint(screenPoint);
            v.z = 0f;
            return v;
        }
    }
}
