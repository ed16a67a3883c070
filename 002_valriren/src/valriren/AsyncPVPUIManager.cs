/*
 * Panel for the currently selected async PVP opponent. Awake wires the three buttons and
 * subscribes to the static AsyncPVPManager.SelectOpponentCallback. OnDestroy removes each of
 * these, so the static event does not keep calling a destroyed panel. Start asks the manager to
 * refresh opponents, and selection events then show or hide m_root and fill in the opponent's
 * details. Enter raids the selected opponent through the manager; Change and Explore have empty
 * handlers.
 */
using UnityEngine;
using valriren.GameServer.Models;

namespace valriren
{
    /// <summary>
    /// 单挑模式的UIManager
    /// </summary>
    public class AsyncPVPUIManager : MonoBehaviour
    {
        public UILabel m_AsyncEnemyName;
        public UISprite m_TitleBG;
        public UIButton m_enterButton;
        public UIButton m_changeButton;
        public UIButton m_explorerButton;
        public GameObject m_root;

        UITweener m_labelTweener;

        void Awake()
        {
            // May be null if the name label has no tweener, in which case TweenLabel does nothing.
            m_labelTweener = m_AsyncEnemyName.GetComponent<UITweener>();

            EventDelegate.Add(m_changeButton.onClick, OnClickBtnChange);
            EventDelegate.Add(m_enterButton.onClick, OnClickBtnEnter);
            EventDelegate.Add(m_explorerButton.onClick, OnClickBtnExplore);
            AsyncPVPManager.SelectOpponentCallback += OnSelectOpponent;
        }

        void Start()
        {
            LevelSingleton<AsyncPVPManager>.Instance.UpdateAsyncOpponents();
        }

        void OnDestroy()
        {
            EventDelegate.Remove(m_changeButton.onClick, OnClickBtnChange);
            EventDelegate.Remove(m_enterButton.onClick, OnClickBtnEnter);
            EventDelegate.Remove(m_explorerButton.onClick, OnClickBtnExplore);
            AsyncPVPManager.SelectOpponentCallback -= OnSelectOpponent;
        }

        public void ShowOpponent(Opponent info)
        {
            TweenLabel();

            // An opponent with an empty playerId is drawn gray with Enter and Explore disabled.
            // Its name and level are still shown.
            if (!string.IsNullOrEmpty(info.player.playerId))
            {
                m_TitleBG.color = Color.red;
                m_explorerButton.isEnabled = true;
                m_enterButton.isEnabled = true;
            }
            else
            {
                m_explorerButton.isEnabled = false;
                m_enterButton.isEnabled = false;
                m_TitleBG.color = Color.gray;
            }
            m_AsyncEnemyName.text = string.Format("{0} (Lv{1})", info.player.name, info.player.level);
        }

        public void OnClickBtnExplore()
        {
        }

        public void OnClickBtnChange()
        {
        }

        public void OnClickBtnEnter()
        {
            LevelSingleton<AsyncPVPManager>.Instance.RaidSelectedOpponent();
        }

        void OnSelectOpponent(Opponent opp, bool selected)
        {
            // Deselection hides the whole panel; selection shows it and refreshes it with that
            // opponent.
            if (!selected)
            {
                m_root.SetActive(false);
            }
            else
            {
                m_root.SetActive(true);
                ShowOpponent(opp);
            }
        }

        void HandleOnSelectHomeLand(int obj)
        {
            m_root.SetActive(false);
        }

        void TweenLabel()
        {
            if (m_labelTweener == null)
            {
                return;
            }
            // Resetting and zeroing the factor restarts the tween from its start even if it is
            // mid-play.
            m_labelTweener.ResetToBeginning();
            m_labelTweener.tweenFactor = 0;
            m_labelTweener.PlayForward();
        }
    }
}
