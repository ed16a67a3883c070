/*
 * Holds one TeamSide per screen edge and tracks the live team icons. Icons announce themselves
 * through UI_TeamIcon's static events. The handler reparents each icon under the battle's
 * TeamIconRoot and gives it this manager, whose sides the icon later uses to place itself along an
 * edge. On phone screens, Start scales the group and nudges each edge anchor inward.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren;

namespace valriren.UI
{
    /// <summary>
    /// One screen edge. An m_offset.x of zero marks a left or right edge and any other value a top
    /// or bottom edge. m_min and m_max bound the icon's slide along the edge in root-local units.
    /// </summary>
    [System.Serializable]
    public class TeamSide
    {
        public Transform m_rootTrans;
        [SerializeField] float m_angle;
        [SerializeField] Vector2 m_offset;
        [SerializeField] float m_min;
        [SerializeField] float m_max;

        List<UI_TeamIcon> mItems = new List<UI_TeamIcon> ();

        public void Add (UI_TeamIcon t)
        {
            mItems.Add (t);
        }

        public void Clear ()
        {
            mItems.Clear ();
        }

        /// <summary>
        /// Moves the anchor inward by 0.011 * v. For example, v 1.5 adds 0.0165 to x on the left
        /// edge and subtracts it on the right edge.
        /// </summary>
        public void InitPhoneUI(float v)
        {
            UIAnchor anchor = m_rootTrans.GetComponent<UIAnchor>();
            if(anchor)
            {
                Vector2 relativeOffset = anchor.relativeOffset;
                switch (anchor.side)
                {
                    case UIAnchor.Side.Left:
                        relativeOffset.x += 0.011f * v;
                        break;
                    case UIAnchor.Side.Right:
                        relativeOffset.x += -0.011f * v;
                        break;
                    case UIAnchor.Side.Top:
                        relativeOffset.y += -0.011f * v;
                        break;
                    case UIAnchor.Side.Bottom:
                        relativeOffset.y += 0.011f * v;
                        break;
                }
                anchor.relativeOffset = relativeOffset;
            }
        }

        public void OnDestroy()
        {
            mItems.Clear();
        }

        /// <summary>
        /// The world position is set before reparenting, because reparenting keeps the world
        /// position, so localPosition then yields root-local coordinates. The across-edge
        /// coordinate comes from m_offset and the along-edge one is clamped. For example, local y
        /// 350 with a range of -200..200 becomes 200.
        /// </summary>
        public void Add(UI_TeamIcon t, Vector3 pos)
        {
            Vector3 p = Vector3.zero;
            if (m_offset.x==0) {
                p.y = pos.y;
                t.transform.position = p;
                t.transform.parent = m_rootTrans;
                p = t.transform.localPosition;
                p.x = m_offset.y;
                p.y = Mathf.Clamp(p.y, m_min, m_max);
                t.Show(p,m_angle);
            }else {
                p.x = pos.x;
                t.transform.position = p;
                t.transform.parent = m_rootTrans;
                p = t.transform.localPosition;
                p.y = m_offset.x;
                p.x = Mathf.Clamp(p.x, m_min, m_max);
                t.Show(p,m_angle);
            }
        }
    }

    public class UI_TeamIcons : MonoBehaviour
    {
        public TeamSide m_left;
        public TeamSide m_right;
        public TeamSide m_top;
        public TeamSide m_bottom;

        public float m_globalScale = 1f;

        List<UI_TeamIcon> mItems = new List<UI_TeamIcon> ();

        /// <summary>
        /// Icons that raise OnTeamIconCreate before this subscription runs are never reparented or
        /// given this manager.
        /// </summary>
        void Awake ()
        {         
            UI_TeamIcon.OnTeamIconCreate += HandleOnCreate;
            UI_TeamIcon.OnTeamIconDestroy += HandleOnDestroy;
            UI_Mode.OnUxModeChanged += HandleOnUxModeChanged;
        }

        void Start()
        {
            if (UtilUI.IsPhoneScreen)
            {
                transform.localScale = Vector3.one * m_globalScale;
                m_left.InitPhoneUI(m_globalScale);
                m_right.InitPhoneUI(m_globalScale);
                m_top.InitPhoneUI(m_globalScale);
                m_bottom.InitPhoneUI(m_globalScale);
            }
        }

        void OnDestroy ()
        {
            UI_Mode.OnUxModeChanged -= HandleOnUxModeChanged;
            UI_TeamIcon.OnTeamIconCreate -= HandleOnCreate;
            UI_TeamIcon.OnTeamIconDestroy -= HandleOnDestroy;
            m_left.OnDestroy();
            m_right.OnDestroy();
            m_top.OnDestroy();
        }

        private void HandleOnUxModeChanged (bool bNew)
        {
            gameObject.SetActive (bNew);
        }

        /// <summary>
        /// Duplicates are skipped in the list, but every call still reparents the icon and resets
        /// its position and scale.
        /// </summary>
        private void HandleOnCreate (UI_TeamIcon t)
        {
            if (!mItems.Contains (t)) {
                mItems.Add (t);
            }
            var tmf = t.transform;
            tmf.parent = UI_Battle.Instance.TeamIconRoot;
            tmf.localPosition = Vector3.zero;
            tmf.localScale = Vector3.one;
            t.SetTeamIconsManager (this);
        }

        private void HandleOnDestroy (UI_TeamIcon t)
        {
            if (mItems.Contains (t)) {
                mItems.Remove (t);
            }
        }
    }
}
