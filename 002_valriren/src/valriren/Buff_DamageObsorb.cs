/*
 * A shield that soaks incoming damage on top of the common stat changes. It listens for the
 * owner's GetHit events and lowers each hit's hitValue in place, tallying what it took; once the
 * tally reaches obsorbDamage, OnBuffUpdate removes the buff. A negative obsorbDamage absorbs every
 * hit with no cap until timeout, and an overlap refreshes both time and capacity.
 */
using UnityEngine;

namespace valriren
{
	public class Buff_DamageObsorb : Buff_CommonValue
	{
		public float obsorbDamage = 100;

		protected float currentObsorbDamage = 0;

		#region buff interface

		public override void OnBuffAdd ()
		{
			base.OnBuffAdd ();

			if (ownerUnit)
			{
				// callback
				ownerUnit.UnitEventCallback += UnitEventCallback;
				
				currentObsorbDamage = 0;

				if(ownerUnit.battle != null)
				{
					lastTime *= (ownerUnit.battle.buffTimeFactor.value + 1);
				}
			}
		}
		
		public override void OnBuffRemove ()
		{
			if (ownerUnit)
			{
				// first remove callback
				ownerUnit.UnitEventCallback -= UnitEventCallback;

				if(ownerUnit.battle != null)
				{
					lastTime /= (ownerUnit.battle.buffTimeFactor.value + 1);
				}
			}

			base.OnBuffRemove ();
		}

		public override void OnBuffOverlap ()
		{
			base.OnBuffOverlap ();

			currentObsorbDamage = 0;
		}

		public override void OnBuffUpdate ()
		{
			base.OnBuffUpdate ();

			if (obsorbDamage > 0 && currentObsorbDamage >= obsorbDamage)
			{
				RemoveBuff ();
			}
		}
		#endregion

		#region callback
		protected void UnitEventCallback (UnitEventInfo info)
		{
			if (info.unitEvent == UnitEvent.GetHit)
			{
				HitInfo hit = (HitInfo)info.eventData[0];
				ObsorbDamage (hit);
			}
		}
		#endregion

		protected void ObsorbDamage (HitInfo info)
		{
			if (info == null || info.hitValue == 0)
				return;

			if (obsorbDamage < 0)
			{
				// add to damage sum
				currentObsorbDamage += info.hitValue;
				
				// reset hit value
				info.hitValue = 0;

				return;
			}

			// Takes only what is left of the capacity; e.g. cap 100 with 70 already absorbed and a
			// hit of 50 absorbs 30 and lets 20 through.
			float obsorbValue = currentObsorbDamage + info.hitValue >= obsorbDamage ? obsorbDamage - currentObsorbDamage : info.hitValue;

			// add to damage sum
			currentObsorbDamage += obsorbValue;
			
			// reset hit value
			info.hitValue -= obsorbValue;
		}
	}
}
