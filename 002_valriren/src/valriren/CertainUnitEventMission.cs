/*
 * Completes once one chosen unit produces a unit event of the set type. It subscribes to
 * UnitManager's event callback in Start and removes it in OnDestroy, and the handler latches a
 * flag when both type and sender match.
 */
using UnityEngine;

namespace valriren
{
    public class CertainUnitEventMission : BaseMission
    {
        public BaseUnit baseUnit;
        bool mDestroyBuilding;
        public UnitEvent eventType = UnitEvent.UnitDead;

        void Start()
        {
            UnitManager.OnUnitEventCallback += OnUnitEvent;
        }

        void Update()
        {
        }

        void OnDestroy()
        {
            UnitManager.OnUnitEventCallback -= OnUnitEvent;
        }

        void OnUnitEvent(UnitEventInfo info)
        {
            if (info.unitEvent != eventType)
            {
                return;
            }
            BaseUnit sender = info.sender;
            if (null == sender)
            {
                return;
            }
            // Only the exact unit assigned to baseUnit counts, and once set the flag is never
            // cleared.
            if (!baseUnit.Equals(sender))
            {
                return;
            }
            mDestroyBuilding = true;
        }

        public override bool IsComplete()
        {
            return mDestroyBuilding;
        }

        public override string text()
        {
            return string.Empty;
        }
    }
}
