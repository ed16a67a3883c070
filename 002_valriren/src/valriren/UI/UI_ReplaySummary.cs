/*
 * End-of-replay panel. Show adds it from its prefab, and Start pins the right-hand sprite to the
 * UI root's bottom-right corner with a 15-unit margin, adjusted for scale. Start then runs the
 * adapter and disables itself. The buttons replay the record or hide the panel and enter the earth
 * level.
 */
using UnityEngine;

namespace valriren.UI
{
    public class UI_ReplaySummary : MonoBehaviour
    {
        public UISprite m_rightSprite;
        public UIAdapter m_adapter;

        private float mSpace = 15;

        void Start()
        {
            Vector3 v = Vector3.zero;
            UIRoot uiRoot = GetComponentInParent<UIRoot>();
            v.y = UtilUI.GetBottom(uiRoot) + m_rightSprite.height * 0.5f * transform.localScale.y + mSpace;
            v.x = UtilUI.GetRight(uiRoot) - m_rightSprite.width * 0.5f * transform.localScale.x - mSpace;
            m_rightSprite.transform.localPosition = v;
            m_adapter.Adapte();
            enabled = false;
        }


        public static void Show()
        {
            UtilUI.AddChild<UI_ReplaySummary>("UI/Battle/UI_Replay", false);
        }

        public void OnReplayBtn()
        {
            ReplayManager.PlayRecord();
        }

        public void OnHomeBtn()
        {
            gameObject.SetActive(false);
            LevelManager.Instance.EnterEarth();
        }
    }
}
