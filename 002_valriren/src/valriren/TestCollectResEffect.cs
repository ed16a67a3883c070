/*
 * Fires resource-collect effects on tap. Each tap runs the collector chosen by m_resType at the
 * touch position on the map with a random amount, and the value reported back is shown on that
 * collector's UILabel. Inspector tuning values are copied into every collector whenever this
 * component is enabled.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    namespace Test
    {
        public class TestCollectResEffect : MonoBehaviour
        {
            public float m_HideDelay = 0;
            private Dictionary<valriren.UI.UI_DB_ResourceCollect, UILabel> mItems = new Dictionary<valriren.UI.UI_DB_ResourceCollect, UILabel>();

            public ResourceType m_resType = ResourceType.Crystal;
            public UI.UI_DB_ResourceCollect[] m_resCollects = null;

            public iTween.EaseType m_easyType = iTween.EaseType.easeInOutQuad;
            public float m_FlyDuration = 0.3f;
            public float m_range_min = 0.3f;
            public float m_range_max = 0.6f;
            public iTween.EaseType m_showEasyType = iTween.EaseType.easeInOutQuad;
            public float m_ShowDuration = 0.2f;
            public float m_ShowOffset = 0.3f;

            void Awake()
            {
            }
            void Start()
            {
                EasyTouch.On_SimpleTap += HandleOnSimpleTap;

                int count = m_resCollects.Length;
                for (int i = 0; i < count; ++i)
                {
                    // Collectors are matched to resource types by array position, so m_resCollects
                    // must follow ResourceType order, and m_resType's value must be a valid index
                    // into it.
                    m_resCollects[i].m_resourceType = (ResourceType)(i);
                    m_resCollects[i].m_EffctPrefab = UtilGO.LoadPrefab(SiegeConfig.ResourcesInfo[(ResourceType)(i)].collectEffect) as GameObject;
                    // Each collector needs a UILabel on its own object; it is looked up once here
                    // for use in the tap callback.
                    mItems.Add(m_resCollects[i], m_resCollects[i].GetComponent<UILabel>());
                }
            }

            void OnEnable()
            {
                // Unity runs OnEnable before Start, so on the first enable these values reach the
                // collectors before they get their type and prefab. Inspector edits are applied
                // again on each re-enable.
                int count = m_resCollects.Length;
                for (int i = 0; i < count; ++i)
                {
                    m_resCollects[i].m_easyType = this.m_easyType;
                    m_resCollects[i].m_FlyDuration = this.m_FlyDuration;
                    m_resCollects[i].m_range_min = this.m_range_min;
                    m_resCollects[i].m_range_max = this.m_range_max;
                    m_resCollects[i].m_showEasyType = this.m_showEasyType;
                    m_resCollects[i].m_ShowDuration = this.m_ShowDuration;
                    m_resCollects[i].m_ShowOffset = this.m_ShowOffset;
                    m_resCollects[i].m_HideDelay = this.m_HideDelay;
                }
            }

            void OnDestroy()
            {
                // Unsubscribing from the static event stops taps from reaching this destroyed
                // component.
                EasyTouch.On_SimpleTap -= HandleOnSimpleTap;
            }

            void HandleOnSimpleTap(Gesture gesture)
            {
                int index = (int)m_resType;
                UI.UI_DB_ResourceCollect rc = m_resCollects[index];
                // Integer Random.Range excludes its upper bound, so the amount is 1 to 9999.
                rc.CreateEffect(UnityEngine.Random.Range(1, 10000), Util2D.touchPositionOnMap, Vector3.one, (v) => 
                {
                    mItems[rc].text = v.ToString();
                });
            }
        }
    }
}
