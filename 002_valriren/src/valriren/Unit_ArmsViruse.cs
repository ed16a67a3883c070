using System.Collections.Generic;

namespace valriren
{
    /// <summary>
    /// 病毒机器人
    /// </summary>
    public class Unit_ArmsViruse : Unit
    {
        /// <summary>
        /// Rebuilt on every GetNewSkillTarget call and kept public, so it holds the result of the
        /// last search.
        /// </summary>
        public List<Unit> m_inRangeEnemies = new List<Unit>();

        public override UnitIDEnum unitID { get { return UnitIDEnum.AU_Viruse; } }

        /// <summary>
        /// Returns at most one target: the first near enemy that is inside the attack range (not
        /// the skill range) and still a valid enemy. If none qualifies, the list is empty.
        /// </summary>
        protected override List<BaseUnit> GetNewSkillTarget()
        {
            List<BaseUnit> list = new List<BaseUnit>();

            GetNearEnemies(1500.0f);

            m_inRangeEnemies.Clear();

            foreach (Unit u in m_nearSkillTargets)
            {
                if (battle.IsInAttackRange(u) && IsValidEnemy(u.gameObject))
                {
                    m_inRangeEnemies.Add(u);
                }                
            }

            if (m_inRangeEnemies.Count >= 1)
            {
                list.Add(m_inRangeEnemies[0]);
            }

            return list;
        }
    }
}
