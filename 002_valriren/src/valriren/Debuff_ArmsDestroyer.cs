/*
 * Deals dotDamage to the owning unit every dotInterval seconds through HpChange, passing the owner
 * unit's playerOwner, and removes the buff once the unit, its battle component or its life is
 * gone.
 */
using UnityEngine;

namespace valriren
{
	public class Debuff_ArmsDestroyer : Buff
	{
		protected float dotTimer;

		public float dotDamage = 5f;

		public float dotInterval = 1f;

		private BaseUnit unit;

		public override void OnBuffAdd()
		{
			base.OnBuffAdd();
			unit = UnitManager.GetUnit(owner);
		}

		public override void OnBuffUpdate()
		{
			base.OnBuffUpdate();
			dotTimer += PvpTime.deltaTime;
			if (unit == null || unit.battle == null || unit.battle.isDead)
			{
				RemoveBuff();
			}
			else if (dotTimer >= dotInterval)
			{
				unit.battle.HpChange(0f - dotDamage, (!(ownerUnit != null)) ? null : ownerUnit.playerOwner);
				// The timer resets to 0 instead of subtracting the interval, so time left over
				// from a tick is dropped.
				dotTimer = 0f;
			}
		}

		public override void OnBuffRemove()
		{
			base.OnBuffRemove();
			unit = null;
		}
	}
}
