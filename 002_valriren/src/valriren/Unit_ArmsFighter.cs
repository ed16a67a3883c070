/*
 * Runs a unit that changes shape between a folded form for attacking and standing and an unfolded
 * form for moving. Attacks and moves run as coroutines: each one first stops any morph in
 * progress, starts the morph it needs, waits until morphing ends, and only then hands off to the
 * battle or move component. isMoveCoroutineRunning keeps isMoving true and isMoveCompleted false
 * through the morph wait, so callers do not see the unit as idle too early. ActionToTargets tries
 * the skill on the two nearest targets in range first, falls back to weapon 0, and otherwise moves
 * toward the best available target list.
 */
using System.Collections;
using UnityEngine;

namespace valriren
{
	[DisallowMultipleComponent]
	public class Unit_ArmsFighter : Unit
	{
		/// <summary>
		/// True from the start of MoveCoroutine until it hands off to the move component, including
		/// the time spent waiting for the unfold morph.
		/// </summary>
		protected bool isMoveCoroutineRunning;

        public Unit_ArmsFighter()
            : base()
        {
        }

		public override UnitIDEnum unitID
		{
			get
			{
				return UnitIDEnum.UU_Fighter;
			}
		}

		public bool isFold
		{
			get
			{
				return this.currentMorphState == UnitMorphState.UU_Fighter_Fold;
			}
		}

		public bool isUnfold
		{
			get
			{
				return this.currentMorphState == UnitMorphState.UU_Fighter_Unfold;
			}
		}

		public override string GetAnimationClip(UnitAnimation ani)
		{
			if (ani == UnitAnimation.Walk && this.currentMorphState == UnitMorphState.UU_Fighter_Unfold)
			{
				ani = UnitAnimation.Walk;
			}
			return base.GetAnimationClip(ani);
		}

		protected override IEnumerator AttackCoroutine(GameObject go)
		{
			this.isAttacking = true;
			// Any morph still running is cancelled so the fold below starts from a known state.
			if (this.isMorphing)
			{
				this.StopMorph();
			}
			if (this.isUnfold)
			{
				this.Morph(UnitMorphState.UU_Fighter_Fold);
			}
			while (this.isMorphing)
			{
				yield return null;
			}
			this.battle.Attack(go);
			// Each frame the unit turns to face the enemy, waits until it is facing it, and then
			// advances the attack until the battle component reports it complete.
			while (true)
			{
				this.LookAt(this.battle.enemyObject);
				while (!this.isLookAtCompleted)
				{
					yield return null;
				}
				this.battle.UpdateAttack();
				if (this.battle.isAttackCompleted)
				{
					break;
				}
				yield return null;
			}
			this.isAttacking = false;
			yield break;
		}

		public override bool isMoveCompleted
		{
			get
			{
				return !this.isMoveCoroutineRunning && base.isMoveCompleted;
			}
		}

		public override void Move(GameObject go)
		{
			if (go == null)
			{
				return;
			}
			// Cancelling the old coroutine first means only one MoveCoroutine runs at a time.
			this.StopMoveCoroutine();
			// Unity cannot start a coroutine on an inactive GameObject, so the move is dropped in
			// that case.
			if (!base.gameObject.activeInHierarchy)
			{
				return;
			}
			// The coroutine is started by name so that StopMoveCoroutine can stop it with
			// StopCoroutine("MoveCoroutine").
			base.StartCoroutine("MoveCoroutine", new object[]
			{
				new ObjectOrPosition(go)
			});
			// Moving toward an object also cancels the current attack; moving to a position does
			// not.
			this.StopAttack();
		}

		public override void Move(Vector3 pos)
		{
			this.StopMoveCoroutine();
			if (!base.gameObject.activeInHierarchy)
			{
				return;
			}
			base.StartCoroutine("MoveCoroutine", new object[]
			{
				new ObjectOrPosition(pos)
			});
		}

		public override void StopMove()
		{
			this.StopMoveCoroutine();
			base.StopMove();
		}

		public override bool isMoving
		{
			get
			{
				return base.isMoving || this.isMoveCoroutineRunning;
			}
			set
			{
				base.isMoving = value;
			}
		}

		protected IEnumerator MoveCoroutine(ObjectOrPosition target)
		{
			this.isMoveCoroutineRunning = true;
			if (this.isMorphing)
			{
				this.StopMorph();
			}
			// A folded fighter unfolds before it moves; the move only begins after the morph ends.
			if (this.isFold)
			{
				this.Morph(UnitMorphState.UU_Fighter_Unfold);
			}
			while (this.isMorphing)
			{
				yield return null;
			}
			if (target.isObject)
			{
				this.move.MoveTo(target.gameObject);
			}
			else
			{
				this.move.MoveTo(target.position);
			}
			// The flag is cleared only after the move component has been given its goal, so
			// isMoving covers the gap between the two.
			this.isMoveCoroutineRunning = false;
			yield break;
		}

		private void StopMoveCoroutine()
		{
			if (this.isMoveCoroutineRunning)
			{
				base.StopCoroutine("MoveCoroutine");
				base.StopMove();
				this.isMoveCoroutineRunning = false;
			}
		}

		private void StopAttackCoroutine()
		{
			if (this.isAttacking)
			{
				base.StopCoroutine("AttackCoroutine");
				base.StopAttack();
				this.isAttacking = false;
			}
		}

		protected override IEnumerator StandCoroutine()
		{
			this.isStandCoroutineRunning = true;
			// Standing always folds the unit and holds isStandCoroutineRunning until the fold
			// finishes.
			this.Morph(UnitMorphState.UU_Fighter_Fold);
			while (this.isMorphing)
			{
				yield return null;
			}
			this.isStandCoroutineRunning = false;
			yield break;
		}

		protected override void Initialize()
		{
			base.Initialize();
			// The unit starts unfolded, so its first attack or stand has to fold it.
			this.currentMorphState = UnitMorphState.UU_Fighter_Unfold;
		}

		public override void ActionToTargets()
		{
			if (!base.CheckRefreshTarget())
			{
				return;
			}
			// All target lists are rebuilt from scratch on every refresh.
			this.m_validSkillTargets.Clear();
			this.m_validWeapon0Targets.Clear();
			this.m_inRangeTargets.Clear();
			this.m_finalTargets.Clear();
			this.m_moveTarget = null;
			if (this.IsDefaultSkillUsable() && !this.isSilent)
			{
				this.RefreshEnemySkillTargets();
				if (this.m_validSkillTargets.Count > 0)
				{
					// Filters the skill targets down to those within SkillRange, and the check
					// below reads the result.
					base.GetInRangeTargets(this.m_validSkillTargets, this.battle.SkillRange);
					if (this.m_inRangeTargets.Count > 0)
					{
						this.m_finalTargets.Clear();
						float num = float.MaxValue;
						GameObject gameObject = this.m_inRangeTargets[0].gameObject;
						// Picks the nearest in-range target. The second loop picks the nearest
						// other one, so distances 100, 50 and 80 give 50 first and then 80.
						for (int i = 0; i < this.m_inRangeTargets.Count; i++)
						{
							float num2 = Util2D.Distance2DLogic(base.transform.position, this.m_inRangeTargets[i].transform.position, false);
							if (num2 < num)
							{
								num = num2;
								gameObject = this.m_inRangeTargets[i].gameObject;
							}
						}
						this.m_finalTargets.Add(gameObject);
						if (this.m_inRangeTargets.Count > 1)
						{
							num = float.MaxValue;
							for (int j = 0; j < this.m_inRangeTargets.Count; j++)
							{
								float num3 = Util2D.Distance2DLogic(base.transform.position, this.m_inRangeTargets[j].transform.position, false);
								if (num3 < num && this.m_inRangeTargets[j].gameObject != this.m_finalTargets[0])
								{
									num = num3;
									gameObject = this.m_inRangeTargets[j].gameObject;
								}
							}
							this.m_finalTargets.Add(gameObject);
						}
						this.SkillAction();
					}
				}
			}
			// Weapon 0 is only tried when the skill found nothing in range.
			if (this.canAttack && this.m_inRangeTargets.Count == 0)
			{
				this.RefreshWeapon0Targets();
				if (this.m_validWeapon0Targets.Count > 0)
				{
					base.GetInRangeTargets(this.m_validWeapon0Targets, this.battle.attackRange0);
					if (this.m_inRangeTargets.Count > 0)
					{
						base.GetFinalInRangeTargets(DamageFactorWeapon.Weapon1);
						this.AttackAction(0);
					}
					else
					{
						this.m_storeTarget = null;
					}
				}
			}
			// With nothing in range, the unit moves toward skill targets if there are any, and
			// otherwise toward weapon 0 targets.
			if (this.m_inRangeTargets.Count == 0)
			{
				if (this.m_validSkillTargets.Count > 0)
				{
					base.GetMoveTargets(this.m_validSkillTargets);
				}
				else if (this.m_validWeapon0Targets.Count > 0)
				{
					base.GetMoveTargets(this.m_validWeapon0Targets);
				}
			}
		}
	}
}
