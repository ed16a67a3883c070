/*
 * Frames the three mission blocks. Awake links each UIMissionGUI back to this panel before they
 * run. Start shows or hides the panel by game type and fills in the level title. The Show
 * overloads fade the panel widget to full alpha, and AdapateBg stretches the background down to
 * the lowest block whose container is active.
 */
using System.Collections;
using NodeCanvas.Conditions;
using UnityEngine;

namespace valriren
{
    public class UIMissionPanel : MonoBehaviour
    {
        private const float mHiddenAlpha = 0.25f;
        private const float mShowAlpha = 1.0f;

        public UILabel m_levelTitle;
        public GameObject m_missionContent;
        public UIMissionGUI m_main, m_branch1, m_branch2;

        public UISprite m_missionBg;
        public UIWidget m_widget;

        void Awake()
        {
            m_main.m_missionPanel = this;
            m_branch1.m_missionPanel = this;
            m_branch2.m_missionPanel = this;
        }

        void Start()
        {
            // PVE and mini-level games show the panel, asynchronous PVP hides it, and other types
            // keep their scene state. The component is then disabled, and everything else works
            // through calls.
            if (GameMgr.gameType == GameType.PVE || GameMgr.gameType == GameType.PVE_MiniLv)
            {
                this.gameObject.SetActive(true);
            }
            else if (GameMgr.gameType == GameType.ASyncPVP)
            {
                this.gameObject.SetActive(false);
            }
            this.enabled = false;
            // A PVE game without levelData falls through to the last branch, which clears the
            // title and hides its parent.
            if (GameMgr.gameType == GameType.PVE && GameMgr.Data.levelData != null)
            {
                m_levelTitle.text = "[6BE8F3FF]" + UtilLocalization.GetDisplayName(GameMgr.Data.levelData.LevelId);
            }
            else if (GameMgr.gameType == GameType.PVE_MiniLv)
            {
                var v = GameMgr.CurSysPara as MiniPveBattlePara;
                // Mini-level titles append " Lv." and the level taken from the current battle
                // parameters.
                m_levelTitle.text = "[6BE8F3FF]" + UtilLocalization.GetDisplayName(LevelManager.Instance.Playing_level) + "[FFFFFFFF] Lv." + v.miniLvRslCfg.Lv.ToString();
            }
            else if (GameMgr.gameType == GameType.PVE_MiniLv_Scout)
            {
                var v = GameMgr.CurSysPara as ScoutMiniPveSysPara;
                m_levelTitle.text = "[6BE8F3FF]" + UtilLocalization.GetDisplayName(v.m_levelId) + "[FFFFFFFF] Lv." + v.m_miniLvRslCfg.Lv.ToString();
            }
            else
            {
                m_levelTitle.text = string.Empty;
                m_levelTitle.gameObject.transform.parent.gameObject.SetActive(false);
            }
        }

        public void Show()
        {
            StopAllCoroutines();
            StartCoroutine(change(mShowAlpha, 0));
            AdapateBg();
        }

        public void Show(float delay)
        {
            StopAllCoroutines();
            // An inactive object cannot run coroutines, so alpha is set directly in that case.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(change(mShowAlpha, delay));
            }
            else
            {
                m_widget.alpha = 1;
            }
            AdapateBg();
        }

        public void Hide()
        {
            StopAllCoroutines();
        }

        public void AdapateBg()
        {
            if (m_branch2.m_container.activeSelf)
            {
                m_missionBg.bottomAnchor.target = m_branch2.m_progressLabel.transform;
                m_missionBg.bottomAnchor.absolute = -227;
            }
            else if (m_branch1.m_container.activeSelf)
            {
                m_missionBg.bottomAnchor.target = m_branch1.m_progressLabel.transform;
                m_missionBg.bottomAnchor.absolute = -52;
            }
            else
            {
                // With only the main block visible, the bottom offset is left as last set.
                m_missionBg.bottomAnchor.target = m_main.m_progressLabel.transform;
            }
            m_missionBg.UpdateAnchors();
        }

        IEnumerator change(float t, float delay)
        {
            int n = 10;
            // Fades in 10 equal steps 0.01 s apart. From 0.25 to 1, each step adds 0.075, and the
            // final assignment removes rounding drift.
            float step = (t - m_widget.alpha) / n;
            for (int i = 0; i < n; i++)
            {
                m_widget.alpha += step;
                yield return new WaitForSeconds(0.01f);
            }
            m_widget.alpha = t;
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
                // Hide only stops coroutines, so the widget keeps full alpha after the delay.
                Hide();
            }
        }

    }
}
