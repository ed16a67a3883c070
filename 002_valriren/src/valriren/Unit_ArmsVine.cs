/*
 * Sets up the mechanical-vine unit as a support unit that turns on teammate searching at start.
 * Once enemies are known, it picks one nearby friend to heal. It also decides when crowded fights
 * should interrupt its current action, and acts on one target at a time.
 */
using System.Collections.Generic;

namespace valriren
{
    /// <summary>
    /// 机械藤蔓
    /// </summary>
    public class Unit_ArmsVine : Unit
    {
        public override UnitIDEnum unitID { get { return UnitIDEnum.AU_Vine; } }

        protected override void OnStart()
        {
            base.OnStart();

            // 治疗友军
            m_searchTeammates = true;
        }

        /// <summary>
        /// Returns true only when more than 30 teammates are tracked and one of four crowd patterns
        /// holds. With 31 teammates, 8 enemies, 1 friend and 1 other enemy, the first branch fires.
        /// With exactly 30 teammates the result is false whatever the other counts are.
        /// </summary>
        protected override bool NeedBreak()
        {
            bool ret = false;

            if (m_teammates.Count > 30)
            {
                // Each of the first three branches needs one group above 7 while the other two
                // groups are non-empty.
                if (m_unitEnemis.Count > 7 && m_unitFriends.Count > 0 && m_otherEnemies.Count > 0)
                {
                    ret = true;
                }
                else if (m_unitEnemis.Count > 0 && m_unitFriends.Count > 7 && m_otherEnemies.Count > 0)
                {
                    ret = true;
                }
                else if (m_unitEnemis.Count > 0 && m_unitFriends.Count > 0 && m_otherEnemies.Count > 7)
                {
                    ret = true;
                }
                else if (m_unitFriends.Count > 10)
                {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns an empty list unless there is at least one enemy of either kind. In that case,
        /// friends within 1500 are gathered and NormalHealChoose picks at most one of them within
        /// skill range.
        /// </summary>
        protected override List<BaseUnit> GetNewSkillTarget()
        {
            List<BaseUnit> list = new List<BaseUnit>();

            if (m_unitEnemis.Count > 0 || m_otherEnemies.Count > 0)
            {
                GetNearFriends(1500.0f);

                Unit u = NormalHealChoose(m_nearFriends, battle.SkillRange);

                if (u != null)
                {
                    list.Add(u);
                }
            }

            return list;
        }

        public override void ActionToTargets()
        {
            if (!CheckRefreshTarget())
            {
                return;
            }

            GetTargetsAndAction(1, true, false);
        }
    }
}
