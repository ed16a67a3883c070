/*
 * Countdown display for the attack timer. Awake stores the instance and hides the object. show()
 * activates it, sets the step and calls Init. Init draws the time, subscribes to
 * GameMgr.GameOverCallback, signals true on OnCountDownStateCallback and repeats UpdateTime every
 * step seconds. When the game ends or attackTimeLeft reaches zero, End cancels the repeat, signals
 * false and unsubscribes.
 */
using UnityEngine;

namespace valriren
{
    public class UI_TimeCountDown : MonoBehaviour
    {
        private static UI_TimeCountDown m_Instance;

        /// <summary>
        /// Starts as an empty lambda so it can be invoked without a null check; listeners add
        /// themselves with +=.
        /// </summary>
        public static System.Action<bool> OnCountDownStateCallback = (bool a) =>
        {
        };

        public UISprite m_num0, m_num1, m_num2;
        public UILabel m_num;

        private float m_step;

        void Awake()
        {
            m_Instance = this;
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            m_Instance = null;

            // Unsubscribing here covers destruction mid-countdown, before End has run.
            GameMgr.GameOverCallback -= GameOver;
        }

        void UpdateTime()
        {
            if (GameMgr.isGameOver)
            {
                GameOver();
                return;
            }

            // Zero or negative time left ends the countdown after drawing the final value.
            if (LevelSummaryStat.attackTimeLeft <= 0)
            {
                GameOver();
                return;
            }

            SetTime();
        }

        void Init()
        {
            SetTime();

            GameMgr.GameOverCallback += GameOver;

            OnCountDownStateCallback(true);
            InvokeRepeating("UpdateTime", 0f, m_step);
        }

        /// <summary>
        /// Uses the instance stored in Awake, falling back to a scene search.
        /// </summary>
        static private UI_TimeCountDown instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = FindObjectOfType<UI_TimeCountDown>();
                }

                return m_Instance;
            }
        }

        static public void Alarm()
        {
            instance.m_num.color = Color.red;
        }

        void End()
        {
            CancelInvoke("UpdateTime");
            OnCountDownStateCallback(false);
            UniLog.Log("UI_TimeCountDown  End");

            GameMgr.GameOverCallback -= GameOver;
        }

        /// <summary>
        /// 秒转换成 00:00
        /// </summary>
        private void SetTime()
        {
            m_num.text = UtilConvert.ToTimeStringM(LevelSummaryStat.attackTimeLeft);
        }

        void GameOver()
        {
            // Draws the final time before stopping, so the label matches the end state.
            SetTime();
            End();
        }

        static public void show(float step = 1)
        {
            UI_TimeCountDown obj = instance;
            obj.gameObject.SetActive(true);
            // The step must be set before Init, which uses it as the InvokeRepeating interval.
            obj.m_step = step;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.Init();
        }
    }
}
