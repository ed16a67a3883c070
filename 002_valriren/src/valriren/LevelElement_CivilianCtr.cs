/*
 * Defines a civilian unit that never attacks and never uses skills. On each target refresh it
 * clears all target lists. If it has team enemies or was hit, it sets itself as its move target;
 * otherwise the move target stays null.
 */
using UnityEngine;

namespace valriren
{
	public class LevelElement_CivilianCtr : Unit
	{
		override public UnitIDEnum unitID
		{
			get{return UnitIDEnum.UU_CivilianCtr;}
		}
		
		override protected void InitMask()
		{
			base.InitMask();
            SetMask(UnitMask.UseSwords | UnitMask.Flexible | UnitMask.TargetBuilding | UnitMask.isChildProtection);
		}
		
		public override void Attack(GameObject go)
		{
		}
		public override void StopAttack()
		{
		}
		
		public override void SkillBehaviour()
		{
			//do nothing
		}
		
		public override void ActionToTargets()
		{
			// When CheckRefreshTarget returns false, the previous targets are left as they are.
			if(CheckRefreshTarget() == false)
			{
				return;
			}
			m_validSkillTargets.Clear();
			m_validWeapon0Targets.Clear();
			m_validWeapon1Targets.Clear();
			m_inRangeTargets.Clear();
			m_finalTargets.Clear();
			m_moveTarget = null;
			// refresh valid targets
			RefreshFriendSkillTargets();
			// find enemies or the enemy who hits me
			bool runFlag = false;
			if(m_teamEnemies.Count > 0)
			{
				runFlag = true;
			}
            if (battle.enemyHitMe != null)
            {
                runFlag = true;
            }
            if (runFlag)
            {
                m_moveTarget = this;
            }
		}
		
		public override void SkillAction()
		{
			//do nothing
		}
	}
}
