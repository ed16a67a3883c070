/*
 * Keeps units whose battle component reports isUnderAttack; a unit with no battle fails.
 */
using ZenneRex.EasyJson;

namespace valriren
{
    [System.Serializable]
    [EasyJsonOptions(EasyJsonOption.PrettyPrint)]
    public class UnitFilter_UnitFlag : UnitFilter
    {
        public enum UnitFlagType { None, IsUnderAttack }

        public UnitFlagType flagType;

        public UnitFilter_UnitFlag()
        {
            filterType = UnitFilterType.UnitFlag;
        }

        public override string Info()
        {
            return "UnitFlag = " + flagType;
        }

        protected override bool CheckReserve(BaseUnit u)
        {
            if (u == null || u.battle==null)
            {
                return false;
            }
            // Only isUnderAttack is tested, whatever flagType is set to.
            return u.battle.isUnderAttack;
        }
    }
}
