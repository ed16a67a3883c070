/*
 * Runs the spider-mine trap. It explodes on ground enemies, dealing high damage inside an inner
 * radius and lower damage out to the outer radius, and dies only if something was hit. Moving runs
 * through a coroutine that first morphs: folded with the attack clip when chasing an object,
 * unfolded with the normal clips when going to a position. The isMoveCoroutineRunning flag blocks
 * new moves and keeps isMoveCompleted false until the coroutine finishes. The radii and damages
 * come from the battle config in LoadConfigData.
 */
using System.Collections;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 蜘蛛雷-机械师模块
    /// </summary>
    public class Unit_SpiderMine : Unit
    {
        /// <summary>
        /// Optional buff added to every unit hit by the explosion.
        /// </summary>
        public Buff m_buff = null;
        protected bool isMoveCoroutineRunning = false;

        /// <summary>
        /// Serialized defaults. LoadConfigData overwrites all four from the battle component.
        /// </summary>
        public float m_damageScope0 = 10.0f;
        public float m_explodeDamage0 = 150.0f;

        public float m_damageScope1 = 30.0f;
        public float m_explodeDamage1 = 50.0f;

        /// <summary>
        /// Cached copies of the original clips, because MoveCoroutine overwrites the same
        /// dictionary entries.
        /// </summary>
        private string standAniClip = string.Empty;
        private string walkAniClip = string.Empty;
        private string attackAniClip = string.Empty;

        private HitInfo info = new HitInfo();

        public override UnitIDEnum unitID { get { return UnitIDEnum.UU_SpiderMine; } }

        public override void InitMorph()
        {
            base.InitMorph();

            currentMorphState = UnitMorphState.UU_SpiderMine_Unfold;
        }

        protected override void InitMask()
        {
            base.InitMask();

            ClearMask(UnitMask.hitBack | UnitMask.forceAttack | UnitMask.canSkill);
        }

        protected override void InitUnitAnimation()
        {
            base.InitUnitAnimation();

            standAniClip = m_animationDict[UnitAnimation.Stand];
            walkAniClip = m_animationDict[UnitAnimation.Walk];
            attackAniClip = m_animationDict[UnitAnimation.Attack];
        }

        public override void Attack(GameObject go)
        {
            base.Attack(go);

            // The outer radius is converted to grid cells and truncated. For example, a scope of
            // 30 with a grid size of 20 gives 1 cell.
            GridsTrigger[] gts = GridsTrigger.GetDetectedInRange(transform.position, (int)(m_damageScope1 / SiegeConfig.gridSize));

            bool success = false;

            for (int i = 0; i < gts.Length; ++i)
            {
                BaseUnit u = UnitManager.GetUnit(gts[i].gameObject);

                if (u != this && u is Unit && IsValidEnemy(u.gameObject) && u.battle != null && !u.isFlyUnit)
                {
                    info.Reset();

                    info.from = battle;
                    info.to = u.battle;

                    float dis = Util2D.Distance2DLogic(transform.position, u.transform.position);

                    // Units beyond the inner radius take the outer damage. Units strictly closer
                    // than m_damageScope0 take the inner damage.
                    float damage = m_explodeDamage1;

                    if (dis < m_damageScope0)
                    {
                        damage = m_explodeDamage0;
                    }
                    
                    info.hitValue = Mathf.Abs(damage);

                    u.battle.GetHit(info);

					success = true;

                    if (m_buff != null)
                    {
                        UtilGO.AddBuff(u.gameObject, m_buff, gameObject);
                    }
                }
            }

            // With no valid ground enemy in range, the mine survives.
            if (success)
            {
                Die();
            }            
        }

        /// <summary>
        /// Reports not-completed while the move coroutine is running. Otherwise it reports
        /// completed when there is no move component or its path is done.
        /// </summary>
        public override bool isMoveCompleted
        {
            get
            {
                if (isMoveCoroutineRunning)
                {
                    return false;
                }

                return !move || move.isCompletedPath();
            }
        }

        /// <summary>
        /// Ignored while a move coroutine is running or the object is inactive. The coroutine is
        /// started by name so StopMove can stop it by name.
        /// </summary>
        public override void Move(GameObject go)
        {
            if (isMoveCoroutineRunning)
            {
                return;
            }

			if (!gameObject.activeInHierarchy)
			{
				return;
			}

            StopAttack();
            StopMove();

            StartCoroutine("MoveCoroutine", new object[] { new ObjectOrPosition(go) });
        }

        public override void Move(Vector3 pos)
        {
            if (isMoveCoroutineRunning)
            {
                return;
            }

			if (!gameObject.activeInHierarchy)
			{
				return;
			}

            StopAttack();
            StopMove();

            StartCoroutine("MoveCoroutine", new object[] { new ObjectOrPosition(pos) });
        }

        /// <summary>
        /// Stops the named coroutine and clears the flag, so a later Move call is not blocked.
        /// </summary>
        public override void StopMove()
        {
            if (isMoveCoroutineRunning)
            {
                StopCoroutine("MoveCoroutine");
                isMoveCoroutineRunning = false;
            }

            base.StopMove();
        }

        /// <summary>
        /// The flag stays set through the morph wait and for one frame after MoveTo, then clears. A
        /// null target ends the coroutine without setting the flag.
        /// </summary>
        protected IEnumerator MoveCoroutine(ObjectOrPosition target)
        {
            if (target == null)
            {
                yield break;
            }

            isMoveCoroutineRunning = true;

            if (target.isObject)
            {
                Morph(UnitMorphState.UU_SpiderMine_Fold);

                while (isMorphing)
                {
                    yield return null;
                }

                // While folded, the attack clip is used for both standing and walking.
                m_animationDict[UnitAnimation.Stand] = attackAniClip;
                m_animationDict[UnitAnimation.Walk] = attackAniClip;

                move.MoveTo(target.gameObject);
            }
            else if (target.isPosition)
            {
                Morph(UnitMorphState.UU_SpiderMine_Unfold);

                while (isMorphing)
                {
                    yield return null;
                }

                m_animationDict[UnitAnimation.Stand] = standAniClip;
                m_animationDict[UnitAnimation.Walk] = walkAniClip;

                move.MoveTo(target.position);
            }

            yield return null;

            isMoveCoroutineRunning = false;
        }

        /// <summary>
        /// Loads the trap config first. The ranges and damages are then read from battle, so they
        /// reflect that load.
        /// </summary>
        public override bool LoadConfigData()
        {
            bool ret = LoadConfigDataForTrap();

            m_damageScope0 = battle.attackRange0;
            m_explodeDamage0 = battle.damage0;

            m_damageScope1 = battle.attackRange1;
            m_explodeDamage1 = battle.damage1;

            return ret;
        }
    }
}
