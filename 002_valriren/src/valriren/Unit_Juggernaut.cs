/*
 * Defines a mercenary unit that only supplies its unit ID.
 */
namespace valriren
{
    /// <summary>
    /// 重装部队：
    /// 雇佣兵马尔斯（100）主将
    /// </summary>
    public class Unit_Juggernaut : Unit_Mercenary
    {
        public override UnitIDEnum unitID { get { return UnitIDEnum.NU_Juggernaut; } }
    }
}
