/*
 * Completes when StatisticManager's count for type and id reaches amount. Clearing makes that
 * check and, on success, unsubscribes and disables the component. It runs on each unit event while
 * the mission is in progress, and whenever IsComplete or IsFail polls an unfinished status. It
 * never sets a failed status.
 */
namespace valriren
{
    public class MissionUnitEvent : MissionBase
    {
        int current;
        public string id = string.Empty;
        public UnitEvent type = UnitEvent.UnitDead;
        public int amount = 1;

        protected override void Clearing()
        {
            current = StatisticManager.getByKey(type, id);
            if (current >= amount)
            {
                status = MissionStatus.complete;
                UnitManager.OnUnitEventCallback -= OnUnitEvent;
                end();
            }
        }

        void OnUnitEvent(UnitEventInfo info)
        {
            if (status != MissionStatus.progress)
            {
                return;
            }
            Clearing();
        }

        protected override void Init()
        {
            base.Init();
            UnitManager.OnUnitEventCallback += OnUnitEvent;
        }

        protected override void Terminate()
        {
            UnitManager.OnUnitEventCallback -= OnUnitEvent;
            base.Terminate();
        }
    }
}
