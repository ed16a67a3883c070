/*
 * Ends a timed match when the attack clock reaches the level limit, and starts a countdown alarm
 * near the end. It only runs in the mini-level, async PvP and async PvP replay game types. It
 * reads the static attack times from LevelSummaryStat every frame, and those times only advance
 * after an attack has started. LevelSummaryStat.Start creates it on its own GameObject, and
 * LevelSummaryStat.End destroys it. Instance points at the live component.
 */
using UnityEngine;

namespace valriren
{
    public class AsyncPVPTimeStat : MonoBehaviour 
    {
        public static System.Action OnTimeOver = () => { };
        public static AsyncPVPTimeStat Instance = null;
        /// <summary>
        /// Seconds left at or below which the countdown alarm starts. OnCountStart sets it to 0 so
        /// the alarm condition no longer holds.
        /// </summary>
        private int m_TimeRemindToCount = 31;
        /// <summary>
        /// Cleared while the countdown UI reports true through OnCountStart, which stops Update
        /// from raising the alarm again.
        /// </summary>
        private bool m_couldCount = true;
        /// <summary>
        /// Makes sure UI_TimeCountDown.show runs once, on the first frame after the attack starts.
        /// </summary>
        private bool m_start = true;

        
        void Awake()
        {
            Instance = this;
            m_TimeRemindToCount = 31;
        }

        void OnDestroy()
        {
            Instance = null;
        }

        void Update()
        {
            // Once the game is over, nothing more is checked, so GameOver is not called again from
            // here.
            if (GameMgr.isGameOver)
                return;

            if (GameMgr.gameType != GameType.PVE_MiniLv
                &&
                GameMgr.gameType != GameType.ASyncPVP
                &&
                GameMgr.gameType != GameType.AsyncPVP_Replay)
                return;

            if (LevelManager.Instance.SummaryStat.isAttackStarted)
            {
                // isAttackStarted is set by LevelSummaryStat.onTeamStart on the first team start.
                if (m_start)
                {
                    UI_TimeCountDown.show(1);
                    m_start = false;
                }


                // For example, a limit of 180 ends the match on the first frame where
                // attackTimeLen reaches 180. OnTimeOver listeners run before GameOver is called.
                if (LevelSummaryStat.levelLimitTime <= LevelSummaryStat.attackTimeLen)
                {
                    OnTimeOver();
                    Lost();
                }
            }  
            
            // Before the attack starts, attackTimeLen is 0, so time equals the full limit. For
            // example, with a limit of 180 and 150 seconds elapsed, time is 30, which is at most
            // 31, so the alarm fires.
            float time = LevelSummaryStat.levelLimitTime - LevelSummaryStat.attackTimeLen;
            if (time <= m_TimeRemindToCount&&m_couldCount)
            {
                UI_TimeCountDown.OnCountDownStateCallback += OnCountStart;
                UI_TimeCountDown.Alarm();
            }
            
        }

        /// <summary>
        /// Callback from UI_TimeCountDown. A true flag blocks further alarms. A false flag also
        /// drops the threshold to 0 and unsubscribes this handler.
        /// </summary>
        void OnCountStart(bool flag)
        {
            m_couldCount = !flag;
            if (m_couldCount)
            {
                m_TimeRemindToCount = 0;
                UI_TimeCountDown.OnCountDownStateCallback -= OnCountStart;
            }
           
        }
        /// <summary>
        /// If time runs out, the match counts as a win only when a VictoryPointManager exists and
        /// reports a win. Otherwise it is a loss.
        /// </summary>
        void Lost()
        {
            UniLog.Log("Time is Over Game Over!!!!");
            if (LevelSingleton<VictoryPointManager>.Instance!=null&&LevelSingleton<VictoryPointManager>.Instance.IsWin())
            {
                GameMgr.GameOver(true);
            }
            else
            {
                GameMgr.GameOver(false);
            }
        }

    }
}
