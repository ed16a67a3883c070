/*
 * Deals dotDamage every dotInterval seconds through the unit's battle HpChange, passing the
 * owner's playerOwner. It removes itself when the unit, its battle component or its life is gone.
 */
using UnityEngine;

namespace valriren
{
	public class Debuff_Dot : Buff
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
				// A reset to 0 rather than subtracting dotInterval, so a long frame does not carry
				// extra time into the next tick.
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
