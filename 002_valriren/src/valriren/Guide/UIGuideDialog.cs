/*
 * Speech panel for guide steps with a left and a right speaker box. Start places the left box at
 * the bottom-left and the right box at the bottom-right of the UI root, each inset by mSpace, and
 * runs each box's UIAdapter once. It then disables the component so the layout runs only once.
 * Show fills and activates one side, Hide deactivates both, and Load instantiates the prefab under
 * a parent on that parent's layer.
 */
using UnityEngine;
using valriren.UI;

namespace valriren.Guide
{
    public class UIGuideDialog : MonoBehaviour
    {
        public GameObject m_left;
        public GameObject m_right;
        public UILabel m_leftLabel;
        public UILabel m_rightLabel;

        bool bInited = false;
        /// <summary>
        /// Inset from the root's edges; for example, a root left edge of -640 puts the left box at
        /// x = -625.
        /// </summary>
        float mSpace = 15;

        void Start()
        {
            if (bInited)
            {
                return;
            }

            Vector3 pos = Vector3.zero;
            UIRoot root = GetComponentInParent<UIRoot>();
            pos.x = UtilUI.GetLeft(root) + mSpace;
            pos.y = UtilUI.GetBottom(root) + mSpace;
            m_left.transform.localPosition = pos;

            pos.x = UtilUI.GetRight(root) - mSpace;
            m_right.transform.localPosition = pos;

            UIAdapter adapter = m_left.GetComponent<UIAdapter>();
            adapter.Adapte();

            adapter = m_right.GetComponent<UIAdapter>();
            adapter.Adapte();

            bInited = true;
            enabled = false;
        }

		void OnDestroy () {
		}

        public void Show(GuideDialog bLeft, string text)
        {
            // Any value other than Left, including None, uses the right box.
            if (bLeft == GuideDialog.Left)
            {
                m_leftLabel.text = text;
                m_left.SetActive(true);
            }
            else
            {
                m_rightLabel.text = text;
                m_right.SetActive(true);
            }
        }

        public void Hide()
        {
            m_left.SetActive(false);
            m_right.SetActive(false);
        }

        public static UIGuideDialog Load(Transform parent)
        {
            UIGuideDialog gd = UtilUI.AddChild<UIGuideDialog>(parent, "UI/Guide/UIGuideDialog");
            NGUITools.SetLayer(gd.gameObject, parent.gameObject.layer);
            return gd;
        }
    }
}
