/*
 * This condition is met when a friendly unit that can take part in tactics and join a team enters
 * this object's GridsTrigger. When that happens, it reports the unit through OnFriendInRange,
 * turns the held components back on, and shuts off the trigger.
 */
using UnityEngine;
using System;

namespace valriren
{
	public class UnitExtraBehaviourCondition_FriendInRange : UnitExtraBehaviourCondition
	{
		public Action<Unit> OnFriendInRange = (a) => { };

		protected override void Init()
		{
			base.Init();
			
			// This reuses a trigger already on this object and sets it up to detect others and
			// send enter messages.
			if (mGT == null)
			{
				mGT = GetComponent<GridsTrigger>();
			}
			
			if (mGT)
			{
				mGT.IsDetected = false;
				mGT.IsDetector = true;
				mGT.SendEnterMessage = true;
				mGT.OnlyCheckContained = false;
			}
		}
		
		void OnTriggerEnterGT( GridsTrigger other )
		{
			if (other == null) return;
			if (mUnit == null) return;
			// Triggers that carry a condition component of their own are ignored.
			if (other.GetComponent<UnitExtraBehaviourCondition>()) return;
			
			Unit other_unit = other.GetComponent<Unit>();
			if (!other_unit || other_unit == mUnit || !mUnit.IsFriend(other_unit)) return;
			if (!other_unit.battle || !other_unit.battle.canTactics || !other_unit.CheckMask(UnitMask.CanJoinTeam)) return;
			
			OnFriendInRange(other_unit);
			SetComponentsEnable(true);
			
			Terminate();
		}
	}
}
