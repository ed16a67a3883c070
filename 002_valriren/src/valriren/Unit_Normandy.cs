/*
 * Runs a mercenary unit that shoots ground targets with weapon 0 and flying targets with weapon 1.
 * It switches weaponIdx at three points: before range checks, when taunted (to match the taunter),
 * and once an attack is confirmed valid (to match the first current target). Candidate lists are
 * split the same way, so ground enemies only enter the weapon 0 list and flying enemies only the
 * weapon 1 list. Unlike its siblings here, it keeps forced attack enabled.
 */
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 联合攻势-寰宇者号：
    /// 雇佣兵凯琳（104）主将
    /// </summary>
    public class Unit_Normandy : Unit_Mercenary
    {
        public override UnitIDEnum unitID { get { return UnitIDEnum.NU_Normandy; } }

        protected override void InitMask()
        {
            base.InitMask();

            SetMask(UnitMask.canAttack | UnitMask.checkAttack | UnitMask.forceAttack | UnitMask.hitResponse | UnitMask.rapidResponse);
            ClearMask(UnitMask.hitBack | UnitMask.canSkill);
        }

        /// <summary>
        /// Weapon selection has to happen before the base check, because that check runs with
        /// whichever weapon is currently selected.
        /// </summary>
        public override bool IsInAttackRange(BaseUnit u)
        {
            battle.weaponIdx = !u.isFlyUnit ? 0 : 1;

            return base.IsInAttackRange(u);
        }

        public override void RaiseUnitEvent(UnitEvent uEvent, BaseUnit sender, params object[] eventData)
        {
            base.RaiseUnitEvent(uEvent, sender, eventData);

            if (uEvent == UnitEvent.BeTaunted)
            {
                battle.weaponIdx = sender.isFlyUnit ? 1 : 0;
            }
        }

        /// <summary>
        /// Switches only when the base check passes, so weapon switching is driven by
        /// m_curTargets[0].
        /// </summary>
        public override bool IsAttackValid()
        {
            bool flag = base.IsAttackValid();

            if (flag)
            {
                // 根据实际攻击的目标来切换武器。
                BaseUnit u = m_curTargets[0];

                if (u != null)
                {
                    battle.weaponIdx = !u.isFlyUnit ? 0 : 1;
                }
            }

            return flag;
        }

        public override void ActionToTargets()
        {
            if (!CheckRefreshTarget())
            {
                return;
            }

            GetTargetsAndAction(2, true, false);
        }

        /// <summary>
        /// Adds only targetable, valid ground enemies that are not yet listed and are closer than
        /// TARGET_MAX_DISTANCE.
        /// </summary>
        protected override void AddEnemyWeapon0Target(BaseUnit unit)
        {
            if (unit != null && unit.gameObject != null
                && unit != this && unit.canBeTargeted && IsValidEnemy(unit.gameObject) && !m_validWeapon0Targets.Contains(unit) && !unit.isFlyUnit)
            {
                float dis = Util2D.Distance2DLogic(unit.transform.position, transform.position);

                if (dis < TARGET_MAX_DISTANCE)
                {
                    m_validWeapon0Targets.Add(unit);
                }
            }
        }

        /// <summary>
        /// Mirrors the weapon 0 filter but accepts only flying units.
        /// </summary>
        protected override void AddEnemyWeapon1Target(BaseUnit unit)
        {
            if (unit != null && unit.gameObject != null
                && unit != this && unit.canBeTargeted && IsValidEnemy(unit.gameObject) && !m_validWeapon1Targets.Contains(unit) && unit.isFlyUnit)
            {
                float dis = Util2D.Distance2DLogic(unit.transform.position, transform.position);

                if (dis < TARGET_MAX_DISTANCE)
                {
                    m_validWeapon1Targets.Add(unit);
                }
            }
        }
    }
}
