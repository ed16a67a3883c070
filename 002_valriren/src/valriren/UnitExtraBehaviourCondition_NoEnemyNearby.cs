/*
 * This condition is met when the unit has no enemy in sight. On Start it listens for unit deaths.
 * It also adds a detector that only sends exit messages, with the range of the unit's first
 * detector trigger. Each exit or enemy death runs BecomeNormal, which checks again before turning
 * the components on.
 */
using UnityEngine;

namespace valriren
{
	public class UnitExtraBehaviourCondition_NoEnemyNearby : UnitExtraBehaviourCondition
	{
		protected override void OnStart()
		{
			base.OnStart();
			
			UnitManager.OnUnitEventCallback += HandleOnUnitsEvent;
			
			if (mUnit)
			{
				GridsTrigger[] gts = mUnit.GetComponents<GridsTrigger>();
				for (int i = 0, imax = gts.Length; i < imax; ++i)
				{
					GridsTrigger item = gts[i];
					if (item && item.IsDetector)
					{
						mGT = CreateDetector(item.range);
						break;
					}
				}
			}
		}
		
		void OnDestroy()
		{
			// Removes the handler from the static event so a destroyed object is not called back.
			UnitManager.OnUnitEventCallback -= HandleOnUnitsEvent;
		}

		protected GridsTrigger CreateDetector(int range)
		{
			GridsTrigger gt = gameObject.AddComponent<GridsTrigger>();
			if (gt)
			{
				gt.IsDetected = false;
				gt.IsDetector = true;

				gt.OnlyCheckContained = false;
				gt.SendEnterMessage = false;
				gt.SendExitMessage = true;
				gt.SendStayMessage = false;

				// The circle uses the range copied from the unit's own detector, so the two cover
				// the same distance.
				UtilExtern.FillCircle(gt, range);
			}
			return gt;
		}
		
		void OnTriggerExitGT( GridsTrigger other )
		{
			if (other == null) return;
			if (mUnit == null) return;
			
			BecomeNormal();
		}
		
		private void HandleOnUnitsEvent(UnitEventInfo info)
		{
			// Only death events matter here; a death can only reduce the enemies in sight.
			if (info.unitEvent != UnitEvent.UnitDead)
			{
				return;
			}
			
			if (info.sender == null) return;
			
			BaseUnit u = info.sender;
			if (mUnit.IsEnemy(u))
			{
				BecomeNormal();
			}
		}
		
		private void BecomeNormal()
		{
			// While any enemy is still in sight nothing changes, and the next exit or enemy death
			// checks again.
			if (mUnit.hasEnemyUnitInSight)
			{
				return;
			}
			
			SetComponentsEnable(true);
			UnitManager.OnUnitEventCallback -= HandleOnUnitsEvent;
			
			Terminate();
		}
	}
}
