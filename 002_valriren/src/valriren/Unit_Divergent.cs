/*
 * Defines a mercenary unit that keeps base attack and hit responses but has no skill, no
 * knock-back and no forced attack. Its skill always reports invalid.
 */
namespace valriren
{
    /// <summary>
    /// 特异独行：
    /// 雇佣兵航母欢乐挑战关（102）副官
    /// </summary>
    public class Unit_Divergent : Unit_Mercenary
    {
        public override UnitIDEnum unitID { get { return UnitIDEnum.NU_Divergent; } }

        protected override void InitMask()
        {
            base.InitMask();

            SetMask(UnitMask.canAttack | UnitMask.checkAttack | UnitMask.hitResponse | UnitMask.rapidResponse);
            ClearMask(UnitMask.hitBack | UnitMask.forceAttack | UnitMask.canSkill);
        }

        public override bool IsSkillValid()
        {
            return false;
        }
    }
}
