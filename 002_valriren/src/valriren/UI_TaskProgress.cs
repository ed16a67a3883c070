/*
 * Shows a progress badge for a running task on a building. It attaches itself to the building
 * object, sets the unit icon and a count badge, and starts a coroutine. The coroutine refreshes a
 * progress bar and countdown label once a second until time runs out, then shrinks the badge to
 * zero scale.
 */
using UnityEngine;
using System.Collections;

namespace valriren
{
    public class UI_TaskProgress : MonoBehaviour
    {
        public UISprite m_taskIcon;
        public UISlider m_timerBar;
        public UILabel m_timerLabel;
        public UISprite m_countBg;
        public UILabel m_countLabel;
        private UI_UnitType m_unitType;
        private int m_unitID;
        private float m_totleTime = 3;
        private float m_timeLeft = 2;
        private float m_count = 7;

        public void Show(bool isShow, GameObject goBuilding, UI_UnitType unitType, int unitID, float totleTime, float timeLeft, float count)
        {
            if (isShow)
            {
                m_unitType = unitType;
                m_unitID = unitID;
                m_totleTime = totleTime;
                m_timeLeft = timeLeft;
                m_count = count;

                transform.localScale = isShow ? Vector3.one : Vector3.zero;
                AttachUIToObject auto = gameObject.GetComponent<AttachUIToObject>();
                auto.SetAttachObject(goBuilding);

                UI_SetUnitSprite.SetUnitIcon(m_taskIcon, m_unitType, m_unitID, false);
                // The count badge is hidden by zero scale when the count is 0 or less.
                m_countBg.transform.localScale = m_count > 0 ? Vector3.one : Vector3.zero;
                m_countLabel.text = m_count.ToString();
                StartCoroutine(UpdateTimer());
            }
        }

        public void Show(bool isShow)
        {
            if (!isShow)
                transform.localScale = isShow ? Vector3.one : Vector3.zero;
        }

        IEnumerator UpdateTimer()
        {
            // The end time is fixed once, so each pass recomputes the remaining time from the
            // clock. For example, a total of 10 with 4 left starts the bar at 0.6.
            float finishTime = Time.time + m_timeLeft;

            while (m_timeLeft > 0)
            {
                m_timeLeft = finishTime - Time.time;
                m_timerBar.value = 1 - m_timeLeft / m_totleTime;
                m_timerLabel.text = UtilTime.CostTimeString((int)m_timeLeft);
                yield return new WaitForSeconds(1);
            }
            Show(false);
        }
    }
}
