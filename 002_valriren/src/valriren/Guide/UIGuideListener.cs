/*
 * Forwards NGUI click and drag events received on its own GameObject to whichever guide views are
 * assigned, passing that GameObject as the sender; if both are set, both receive the event.
 */
using UnityEngine;

namespace valriren.Guide
{
    public class UIGuideListener : MonoBehaviour 
    {
        public UIGuide m_guide;
        public UI_GuideView m_guideView;

        void OnClick()
        {
            if (m_guide)
            {
                m_guide.OnClick(gameObject);
            }

            if (m_guideView)
            {
                m_guideView.OnClick(gameObject);
            }

        }

        void OnDrag() 
        {
            if (m_guide)
            {
                m_guide.OnDrag(gameObject);
            }
             if (m_guideView)
            {
                m_guideView.OnDrag(gameObject);
            }
        }
    }
}
