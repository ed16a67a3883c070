/*
 * A battle pause panel kept as a single static instance. Show(Transform) creates it under the
 * given parent the first time, shows it with localized text, and pauses the game and the level if
 * the game is playing. OnResume resumes them if the game is paused and not over, records an
 * analytics click, and hides the panel. GotoGameMenu hides the panel, resumes, and then leaves the
 * battle in a way that depends on the game type. OnDestroy clears the instance, so a later Show
 * builds a new one.
 */
namespace valriren
{
    using ZenneRex.DataAnalytics.EventModel;
    using UnityEngine;

    public class UI_Pause : MonoBehaviour
    {
        /// <summary>
        /// The instance is reused across Show calls and set to null in OnDestroy.
        /// </summary>
        private static UI_Pause mInstance;
        public UILabel m_contentLabel;

        private void OnDestroy()
        {
            mInstance = null;
        }

        public void GotoGameMenu()
        {
            base.gameObject.SetActive(false);
            GameMgr.GameResume();
            // A replay goes straight to the menu. PVE saves the level with no stars. Any other
            // mode saves through MiniLevelSave. The summary appears only in the save callback.
            if (GameMgr.isReplay())
            {
                GameMgr.EnterEarthMemu(true);
            }
            else if (GameMgr.gameType == GameType.PVE)
            {
                LevelManager.Instance.LevelSave(GameMgr.Data.levelData.LevelId, UserLevels.LevelStar.None, delegate {
                    UI_CommSummary.Show();
                });
            }
            else
            {
                LevelManager.Instance.MiniLevelSave(false, delegate {
                    UI_CommSummary.Show();
                });
            }
        }

        public void OnResume()
        {
            // Resuming happens only while paused and not over, so pressing resume after game over
            // does not restart play.
            if ((GameMgr.gameState == GameState.Paused) && !GameMgr.isGameOver)
            {
                GameMgr.GameResume();
                LevelManager.Instance.LevelResume();
            }
            // The analytics event is collected only when Get returns a ButtonClickEvent.
            ButtonClickEvent event2 = AnalyticsEvent.Get(AnalyticsEventType.ButtonClick, null) as ButtonClickEvent;
            if (event2 != null)
            {
                event2.Collect(ButtonClickEvent.Category.HidePausePannel);
            }
            base.gameObject.SetActive(false);
        }

        private void Show()
        {
            if (GameMgr.isReplay())
            {
                this.m_contentLabel.text = UtilLocalization.GetDisplayDesc("ReplayPaused");
            }
            else
            {
                this.m_contentLabel.text = UtilLocalization.GetDisplayDesc("GamePaused");
            }
            base.transform.localScale = Vector3.one;
            base.gameObject.SetActive(true);
        }

        public static void Show(Transform parent)
        {
            if (mInstance == null)
            {
                mInstance = UtilUI.AddChild<UI_Pause>(parent, SiegeConfig.UIPrefab_BattlePause, false);
            }
            if (mInstance != null)
            {
                mInstance.Show();
                // Pausing happens only from Playing, so calling Show while already paused does not
                // pause a second time.
                if (GameMgr.gameState == GameState.Playing)
                {
                    GameMgr.GamePause();
                    LevelManager.Instance.LevelPause();
                }
            }
        }
    }
}
