/*
 * Keeps only Unit instances for which GetBuff returns a buff for buffID; any other kind of
 * BaseUnit fails.
 */
using ZenneRex.EasyJson;

namespace valriren
{
    [System.Serializable]
    [EasyJsonOptions(EasyJsonOption.PrettyPrint)]
    public class UnitFilter_Buff : UnitFilter
    {
        public BuffIdEnum buffID;

        public UnitFilter_Buff()
        {
            filterType = UnitFilterType.Buff;
        }

        public override string Info()
        {
            return string.Format("Have Buff [{0}]", buffID);
        }

        protected override bool CheckReserve(BaseUnit u)
        {
            Unit unit = u as Unit;

            return unit != null && unit.GetBuff(buffID) != null;
        }

    }

}
