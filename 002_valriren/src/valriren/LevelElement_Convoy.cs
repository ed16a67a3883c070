/*
 * Defines a unit flagged for AI view, ranged attack and touch; unlike the civilian unit, its mask
 * clears no flags.
 */
using UnityEngine;

namespace valriren
{
    public class LevelElement_Convoy : Unit
    {
        public override UnitIDEnum unitID { get { return UnitIDEnum.UU_Convoy; } }

        protected override void InitMask()
        {
            SetMask(UnitMask.inAIView | UnitMask.canRangeAttack | UnitMask.canTouch);
        }
    }
}
