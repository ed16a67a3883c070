/*
 * Runs the flying-ball unit, which cannot be targeted. When it attacks, it deals splash damage to
 * flying enemy Units around it and then dies. Its battle component is cached in OnStart, and one
 * HitInfo is reused for every hit.
 */
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 反陆飞球-机械师模块
    /// </summary>
    public class Unit_FlyBall : Unit
    {
        private BattleComponent m_battle = null;
        public int m_damageScope = 20;

        private HitInfo hitInfo = new HitInfo();

        public override UnitIDEnum unitID { get { return UnitIDEnum.UU_FlyBall; } }

        /// <summary>
        /// Does not call the base mask setup, so only attackable and searchEnemies are set here,
        /// while canBeTargeted is cleared.
        /// </summary>
        protected override void InitMask()
        {
            SetMask(UnitMask.attackable | UnitMask.searchEnemies);
            ClearMask(UnitMask.canBeTargeted);
        }

        protected override void OnStart()
        {
            base.OnStart();

            m_battle = GetComponent<BattleComponent>();
        }

        /// <summary>
        /// Replaces the base loading with only mask setup and the team circle check.
        /// </summary>
        public override void LoadOtherPrefabs()
        {
            InitMask();

            CheckTeamCircle();
        }

        public override void Attack(GameObject go)
        {
            base.Attack(go);

            // m_damageScope is passed as the detection range without conversion.
            GridsTrigger[] gts = GridsTrigger.GetDetectedInRange(transform.position, m_damageScope);

            foreach (GridsTrigger gt in gts)
            {
                BaseUnit u = UnitManager.GetUnit(gt.gameObject);

                // Only enemy Units with a battle component that are flying take the splash.
                if (u is Unit && u.IsEnemy(this) && u.battle != null && u.isFlyUnit)
                {
                    hitInfo.Reset();

                    hitInfo.from = m_battle;
                    hitInfo.to = u.battle;
                    hitInfo.hitValue = Mathf.Abs(m_battle.damage);

                    u.battle.GetHit(hitInfo);
                }
            }

            // Dies after every attack, whether or not anything was hit.
            Die();
        }
    }
}
