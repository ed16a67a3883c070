/*
 * Extends the blackboard sync with per-level numbers. It looks up the level data once from the
 * skill id and the user unit's skillLevel, then writes Range, Duration, Damage and both percents
 * into the tree's blackboard.
 */
using UnityEngine;
using NodeCanvas.BehaviourTrees;

namespace valriren
{
	public class ActiveSkill : UnitSkill
	{
		protected override void SyncBlackboardData()
		{
			base.SyncBlackboardData();

			// The lookup only runs while no data is cached, so a later change of the unit's
			// skillLevel does not reload it.
			if (skillLevelData == null) {
				Unit u = unitUser as Unit;
				if (u != null) {
					skillLevelData = UnitSkillLevelData.Get ((UnitIDEnum)id, u.skillLevel);
				}
			}
			
			if (BT != null && BT.blackboard != null && skillLevelData != null) 
			{
				BT.blackboard.SetDataValue ("Range", (float)skillLevelData.Range);
				BT.blackboard.SetDataValue ("Duration", (float)skillLevelData.Duration);
				BT.blackboard.SetDataValue ("Damage", (float)skillLevelData.Damage);
				BT.blackboard.SetDataValue ("Percent1", skillLevelData.Percent1);
				BT.blackboard.SetDataValue ("Percent2", skillLevelData.Percent2);
			}
		}
	}
}
