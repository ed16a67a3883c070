/*
 * Tracks a counted statistic toward amount and shows it on an optional label. Init subscribes to
 * UnitManager's unit events. Each event re-reads the count for type and id from StatisticManager,
 * and reaching amount completes the mission, unsubscribes and turns the label green. Terminate
 * removes the subscription on destroy.
 */
using UnityEngine;

namespace valriren
{
    public class MissionProgress : MissionBase
    {
        int current;
        public UILabel m_Label;
        public string desc = string.Empty;
        public string id = string.Empty;
        public UnitEvent type = UnitEvent.UnitDead;
        public int amount = 1;

        string fullDesc()
        {
            // desc is a format string: "Kill {0} units" with amount 5 gives "Kill 5 units".
            return string.Format(desc, amount);
        }

        protected override void Init()
        {
            base.Init();
            UnitManager.OnUnitEventCallback += OnUnitEvent;
            if (m_Label)
            {
                m_Label.text = fullDesc() + "    " + current + " / " + amount;
            }
        }

        protected override void Terminate()
        {
            UnitManager.OnUnitEventCallback -= OnUnitEvent;
            base.Terminate();
        }

        void OnUnitEvent(UnitEventInfo info)
        {
            if (status != MissionStatus.progress)
            {
                return;
            }
            // The event's own data is not used; any event triggers a fresh read of the running
            // total.
            current = StatisticManager.getByKey(type, id);
            if (current >= amount)
            {
                status = MissionStatus.complete;
                // The shown count is clamped, so a total of 7 against an amount of 5 displays 5 /
                // 5.
                current = amount;
                UnitManager.OnUnitEventCallback -= OnUnitEvent;
                if (m_Label)
                {
                    m_Label.color = Color.green;
                }
            }
            if (m_Label)
            {
                m_Label.text = fullDesc() + "  " + current + " / " + amount;
            }
        }
    }
}
