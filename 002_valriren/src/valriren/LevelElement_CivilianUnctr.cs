/*
 * Defines a unit flagged for AI view, ranged attack and touch, whose mask clears selection and
 * movement so players can neither select nor move it.
 */
using UnityEngine;

namespace valriren
{
    public class LevelElement_CivilianUnCtr : Unit
    {
        public override UnitIDEnum unitID { get { return UnitIDEnum.UU_CivilianUnCtr; } }

        protected override void InitMask()
        {
            SetMask(UnitMask.inAIView | UnitMask.canRangeAttack | UnitMask.canTouch);
            ClearMask(UnitMask.selectable | UnitMask.canMove);
        }
    }
}
