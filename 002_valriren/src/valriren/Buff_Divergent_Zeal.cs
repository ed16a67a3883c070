/*
 * A stacking attack speed buff: adding gives one stack, each overlap refreshes the time and adds a
 * stack, and removal takes back one attackSpeedPercent per stack.
 */
using UnityEngine;

namespace valriren
{
	public class Buff_Divergent_Zeal : Buff
	{
		public float attackSpeedPercent = 0.1f;
		public int maxBuffCount = 10;

		private int curBufCount = 0;

		public override void OnBuffAdd()
		{
			base.OnBuffAdd ();
			
			curBufCount = 1;

			if (ownerUnit && ownerUnit.battle)
			{
				ownerUnit.battle.attackSpeedFactor += attackSpeedPercent;

				lastTime *= (ownerUnit.battle.buffTimeFactor.value + 1);
			}
		}

		public override void OnBuffOverlap()
		{
			base.OnBuffOverlap ();

			// The count is tested before it is raised, so with maxBuffCount 10 stacks reach 11,
			// giving +1.1 attack speed at 0.1 each.
			if (ownerUnit && ownerUnit.battle && curBufCount <= maxBuffCount)
			{
				ownerUnit.battle.attackSpeedFactor += attackSpeedPercent;
				++curBufCount;
			}
		}

		public override void OnBuffRemove()
		{
			if (ownerUnit && ownerUnit.battle) 
			{
				for(int i = 0; i < curBufCount; ++i)
				{
					ownerUnit.battle.attackSpeedFactor -= attackSpeedPercent;
				}

				lastTime /= (ownerUnit.battle.buffTimeFactor.value + 1);
			}

			curBufCount = 0;

			base.OnBuffRemove ();
		}
	}
}
