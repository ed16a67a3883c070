/*
 * Silences the owning unit and multiplies its current hp and damage by 0.4 each when added. The
 * owner dies once the buff times out, before the base update runs.
 */
using UnityEngine;

namespace valriren
{
	public class Debuff_WallE_Clone : Buff
	{
		public float battleValuePercent0 = 0.4f;

		public float battleValuePercent1 = 0.4f;

		public override void OnBuffAdd()
		{
			base.OnBuffAdd();
			if (ownerUnit == null)
			{
				return;
			}
			ownerUnit.isSilent = true;
			if ((bool)ownerUnit.battle)
			{
				ownerUnit.battle.hp *= battleValuePercent0;
				ownerUnit.battle.damage *= battleValuePercent1;
			}
		}

		public override void OnBuffUpdate()
		{
			if (isTimeout && ownerUnit != null)
			{
				ownerUnit.Die();
			}
			base.OnBuffUpdate();
		}
	}
}
