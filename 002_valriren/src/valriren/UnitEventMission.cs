/*
 * Counts unit events of eventType whose sender matches id, as a Unity tag when useTag is set and
 * as the unit's id otherwise, and completes once number is reached. It subscribes in Start and
 * unsubscribes in OnDestroy, and text reports the count, for example "2 / 5".
 */
using UnityEngine;

namespace valriren
{
    public class UnitEventMission : BaseMission
    {
        public string id;
        public int number;
        public bool useTag;
        int current;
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
            if (useTag)
            {
                if (!sender.CompareTag(id))
                {
                    return;
                }
            }
            else if (!id.Equals(sender.id))
            {
                return;
            }
            // The count stops at number, so extra matches do not push it past the target. A number
            // of 0 or less counts as complete from the start.
            if (current >= number)
            {
                return;
            }
            current++;
            UniLog.Log(eventType.ToString() + "[" + id + "] = " + current + " / " + number);
        }

        public override bool IsComplete()
        {
            return current >= number;
        }

        public override string text()
        {
            return current + " / " + number;
        }
    }
}
