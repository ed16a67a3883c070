/*
 * A common-value buff whose hp bonus comes from the owner's full hp times m_percent, and which
 * replays a damage effect each time the owner is hit. Each GetHit destroys the previous effect
 * before spawning a new one, and removal unsubscribes and clears the last effect.
 */
using UnityEngine;

namespace valriren
{
	public class Buff_DissimilarValue : Buff_CommonValue
	{
		public GameObject damageEffect;
		private GameObject effect;
		public float m_percent = 0.0f;	//H.P

		#region buff interface
		public override void OnBuffAdd()
		{
			//-->Calculate Hp Percent
			if (ownerUnit != null && ownerUnit.battle != null) 
			{
				// Set before base.OnBuffAdd applies it, so fullHp is read without this bonus; e.g.
				// 400 full hp at 0.25 gives +100.
				buffValue.hp = ownerUnit.battle.fullHp * m_percent;
			}

			base.OnBuffAdd ();

			if (ownerUnit != null) 
			{
				// callback
				ownerUnit.UnitEventCallback += OnUnitEvent;

				if(ownerUnit.battle != null)
				{
					lastTime *= (ownerUnit.battle.buffTimeFactor.value + 1);
				}
				
			}

		}

		public override void OnBuffRemove()
		{

			if (ownerUnit != null) 
			{
				ownerUnit.UnitEventCallback -= OnUnitEvent;

				if(ownerUnit.battle != null)
				{
					lastTime /= (ownerUnit.battle.buffTimeFactor.value + 1);
				}
			}

			if (effect != null) 
			{
				Destroy(effect);
				effect = null;
			}
			
			base.OnBuffRemove ();
		}

		#endregion
		#region callback
		private void OnUnitEvent(UnitEventInfo info)
		{
			if (info.unitEvent == UnitEvent.GetHit && damageEffect != null) 
			{
				if (effect != null) 
				{
					Destroy(effect);
					effect = null;
				}
				effect = EffectManager.CreateEffect(owner, damageEffect);
			}
		}

		#endregion
	}
}
