/*
 * Heals the owner at a fixed interval while the buff lasts, by a flat amount or by a percent
 * passed to HpChangePercent. OnBuffAdd caches the battle component and starts a repeating Heal
 * call; OnBuffRemove cancels it.
 */
using UnityEngine;
namespace valriren
{
	public class Buff_Heal : Buff
	{
		public enum HpType
		{
			Value,
			Percent,
		}

		public HpType hpType = HpType.Percent;

		public int healValue = 10;
		public float healInterval = 1;

		protected BattleComponent battle;

		#region buff interface
		public override void OnBuffAdd ()
		{
			base.OnBuffAdd ();
			
			if (ownerUnit)
			{
				battle = ownerUnit.battle;
			}

			if(ownerUnit && ownerUnit.battle != null)
			{
				lastTime *= (ownerUnit.battle.buffTimeFactor.value + 1);
			}

			// Zero delay makes the first heal happen at once; the call is by method name, so Heal
			// must keep that name.
			InvokeRepeating("Heal", 0, healInterval);
		}
		
		public override void OnBuffRemove ()
		{
			CancelInvoke ();

			if(ownerUnit && ownerUnit.battle != null)
			{
				lastTime /= (ownerUnit.battle.buffTimeFactor.value + 1);
			}

			battle = null;
			
			base.OnBuffRemove ();
		}
		#endregion
		
		#region heal
		private void Heal()
		{
			if (battle)
			{
				if (hpType == HpType.Value)
				{
					battle.HpChange(healValue);
				}
				else if (hpType == HpType.Percent)
				{
					battle.HpChangePercent(healValue);
				}
			}
		}
		#endregion
	}
}
