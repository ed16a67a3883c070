/*
 * Event parameter objects tagged with a fixed BattleEventType: BattlePara always reports Battle
 * and carries an optional alarm position.
 */
using UnityEngine;

namespace valriren
{
    public class BattleEventPara {
        public readonly BattleEventType m_eventType;

        public BattleEventPara(BattleEventType eventType)
        {
            m_eventType = eventType;
        }
    }

    public class BattlePara : BattleEventPara
    {
        public Vector3 m_alarmPosition;//警报位置

        public BattlePara(Vector3 alarmPosition)
            : base(BattleEventType.Battle)
        {
            m_alarmPosition = alarmPosition;
        }

        /// <summary>
        /// Without arguments m_alarmPosition keeps Vector3's default of zero.
        /// </summary>
        public BattlePara()
            : base(BattleEventType.Battle)
        { 

        }
    }
}
