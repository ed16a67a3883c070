/*
 * Floating collect icon attached to an object that yields resources. LoadFromPrefab loads the
 * prefab, and InitUI parents the icon to its owner and binds an IResourceCollect. Each frame
 * Update shows or hides the icon from isCollectable, swaps the background sprite when the store is
 * full, and bobs the icon up and down. Camera zoom events rescale it inversely and shift it
 * vertically, and a touch collects the resource.
 */
using UnityEngine;

namespace valriren.UI
{
    public class UI_ResourceCollect : MonoBehaviour
    {
        public tk2dSprite resIcon;
        public GameObject m_IconGO;

        const string IconBg = "rescollect_bg";
        const string IconBgFull = "rescollect_full";
        public tk2dSprite resIconBg;

        protected GameObject uiOwner;

        protected IResourceCollect resourceCollect;

        Vector3 mOriPos;
        float mOriPosY;
        void Start()
        {
            if (CameraController.instance)
            {
                // Subscribed here and removed in OnDestroy, so the camera never calls into a
                // destroyed icon.
                CameraController.instance.OnCameraZoom += HandleOnCameraZoom;
            }
            // Start runs after the creating call returns, so this baseline is the offset InitUI
            // set; zoom shifts are applied relative to it.
            mOriPos = transform.localPosition;
            mOriPosY = mOriPos.y;
        }
        void OnDestroy()
        {
            if (CameraController.instance)
            {
                CameraController.instance.OnCameraZoom -= HandleOnCameraZoom;
            }
        }

        /// <summary>
        /// Zoom 2 gives scale 0.5 and moves y by (1 - 2) * 40 = -40; zoom 0.5 gives scale 2 and
        /// moves y by +50.
        /// </summary>
        void HandleOnCameraZoom(float v)
        {
            transform.localScale = Vector3.one * (1f / v);
            if (v > 1)
            {
                mOriPos.y = mOriPosY + (1 - v) * 40;
            }
            else
            {
                mOriPos.y = mOriPosY + (1 - v) * 100;
            }
            transform.localPosition = mOriPos;
        }

        void Update()
        {
            // Nothing runs until InitUI has bound a collector.
            if (resourceCollect == null || resIcon == null)
            {
                return;
            }
            UpdateFloatingEffect();
            bool v = resourceCollect.isCollectable;
            if (v)
            {
                resIconBg.SetSprite(resourceCollect.HasFull ? IconBgFull : IconBg);
            }
            // Show runs only when visibility changes, not every frame.
            if (v != isVisible)
            {
                Show(v);
            }
        }

        /// <summary>
        /// Returns null when an argument is null or the prefab fails to load; InitUI can still
        /// leave the component unbound if it has no resIcon.
        /// </summary>
        public static UI_ResourceCollect LoadFromPrefab(GameObject owner, IResourceCollect collectInterface, Vector3 posOffset, float floatRange = 10.0f)
        {
            if (owner == null || collectInterface == null)
            {
                return null;
            }
            GameObject res = UtilGO.Load(SiegeConfig.UIPrefab_ResourceCollect);
            if (res)
            {
                UI_ResourceCollect collect = res.GetComponent<UI_ResourceCollect>();
                collect.InitUI(owner, collectInterface, posOffset, floatRange);
                return collect;
            }
            return null;
        }

        public void OnToucheMe()
        {
            if (resourceCollect != null)
            {
                resourceCollect.CollectResource();
            }
        }

        protected void Show(bool show = true)
        {
            if (m_IconGO != null)
            {
                m_IconGO.SetActive(show);
            }
            isVisible = show;
        }

        public void InitUI(GameObject owner, IResourceCollect collectInterface, Vector3 posOffset, float range)
        {
            if (owner == null || collectInterface == null || resIcon == null)
            {
                return;
            }
            uiOwner = owner;
            transform.parent = uiOwner.transform;
            transform.localPosition = posOffset;
            resourceCollect = collectInterface;
            // The caller's range replaces the inspector value for the bobbing effect.
            floatRange = range;
            Show(false);

            // A missing entry only logs an error; the icon keeps its current sprite.
            if (SiegeConfig.ResourcesInfo.ContainsKey(collectInterface.resourceType))
            {
                resIcon.SetSprite(SiegeConfig.ResourcesInfo[collectInterface.resourceType].icon);
            }
            else
            {
				UniLog.LogError(string.Concat("Resource[type=", collectInterface.resourceType,"] icon NOT FOUND !!!"));
            }
        }

        // shake on Y-axis
        bool isVisible = false;
        public float floatRange = 10.0f;
        public float floatSpeed = 5.0f;
        Vector3 originPos = Vector3.zero;
        Vector3 offsetPos = Vector3.zero;
        float direction = 1.0f;

        /// <summary>
        /// The icon's rest position is captured before any bobbing offset is added.
        /// </summary>
        void Awake()
        {
            originPos = m_IconGO.transform.localPosition;
            offsetPos = Vector3.zero;
        }

        /// <summary>
        /// Skipped while the icon is hidden or floatRange is not positive.
        /// </summary>
        void UpdateFloatingEffect()
        {
            if (m_IconGO == null || isVisible == false || floatRange <= 0.0f)
            {
                return;
            }

            // With speed 5 and range 10, the offset climbs 5 units per second and reverses just
            // past each limit, so one full sway takes about 8 seconds.
            offsetPos += new Vector3(0.0f, floatSpeed * Time.deltaTime * direction, 0.0f);
            if (offsetPos.y > floatRange)
            {
                direction = -1.0f;
            }
            else if (offsetPos.y < -floatRange)
            {
                direction = 1.0f;
            }

            m_IconGO.transform.localPosition = originPos + offsetPos;
        }
    }
}
