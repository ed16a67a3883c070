/*
 * Sets the owner's isSilent state when the debuff is added and clears it on removal, before the
 * base removal runs.
 */
using UnityEngine;

namespace valriren
{
	public class Debuff_Silence : Buff
	{
		public override void OnBuffAdd()
		{
			base.OnBuffAdd();
			if (ownerUnit != null)
			{
				ownerUnit.SetState(UnitState.isSilent);
			}
		}

		public override void OnBuffRemove()
		{
			if (ownerUnit != null)
			{
				ownerUnit.SetState(UnitState.isSilent, value: false);
			}
			base.OnBuffRemove();
		}
	}
}
