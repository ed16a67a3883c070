/*
 * Keeps Unit instances whose sizeType equals the configured size; any other kind of BaseUnit
 * fails.
 */
using ZenneRex.EasyJson;

namespace valriren
{
    [System.Serializable]
    [EasyJsonOptions(EasyJsonOption.PrettyPrint)]
    public class UnitFilter_UnitSize : UnitFilter
    {
        public UnitSize size = UnitSize.Small;

        public UnitFilter_UnitSize()
        {
            filterType = UnitFilterType.UnitSize;
        }

        public override string Info()
        {
            return "UnitSize = " + size;
        }

        protected override bool CheckReserve(BaseUnit u)
        {
            Unit unit = u as Unit;
            if (unit == null)
            {
                return false;
            }
            return unit.sizeType == size;
        }
    }
}
