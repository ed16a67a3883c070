/*
 * Applies a configurable bundle of stat changes to the owner while the buff lasts. OnBuffAdd adds
 * each CommonBuffValue field to the owner's battle and move components and sets control flags;
 * OnBuffRemove subtracts the same amounts and clears the flags, so buffValue must stay unchanged
 * between the two. OnBuffUpdate sets silence and stun again each frame before the timeout check,
 * because another buff's removal may have cleared them.
 */
using UnityEngine;

namespace valriren
{
	[System.Serializable]
	public class CommonBuffValue
	{
		[Range(-1f, 1f)]
		public float attackSpeedPercent;
		
		[Range(-1f, 5f)]
		public float moveSpeedPercent;
		
		public float armor;
		public float hp;
		
		[Range(-1f, 1f)]
		public float damagePercent;
		
		[Range(-1f, 1f)]
		public float damageReceivePercent;
		
		public float buffTimeFactor;
		public bool isControlImmune;
		public bool isSilent;
		public bool isStunned;

		public bool AttackIgnoreArmor;
	}

	public class Buff_CommonValue : Buff
	{
		public CommonBuffValue buffValue = new CommonBuffValue();
		
		public override void OnBuffAdd ()
		{
			base.OnBuffAdd ();
			
			if (ownerUnit)
			{
				#region battle component
				if (ownerUnit.battle)
				{
					ownerUnit.battle.attackSpeedFactor 	+= buffValue.attackSpeedPercent;
					ownerUnit.battle.armor 				+= buffValue.armor;
					ownerUnit.battle.fullHp 			+= buffValue.hp;
					// Raising fullHp and hp together keeps the missing health; e.g. 80/100 with
					// +50 becomes 130/150, and the clamp keeps hp within 0 to fullHp.
					ownerUnit.battle.hp 				+= buffValue.hp;
					ownerUnit.battle.hp = Mathf.Clamp(ownerUnit.battle.hp, 0, ownerUnit.battle.fullHp);
					ownerUnit.battle.damagePercentFactor += buffValue.damagePercent;
					ownerUnit.battle.damageReceiveFactor += buffValue.damageReceivePercent;
					ownerUnit.battle.buffTimeFactor 	+= buffValue.buffTimeFactor;

					// Only a buff with some positive stat bonus has its duration stretched by the
					// owner's buffTimeFactor; e.g. factor 0.5 turns lastTime 4 into 6. A move
					// speed bonus alone does not count.
					if(buffValue.attackSpeedPercent > 0 || buffValue.hp > 0 || buffValue.armor > 0 || buffValue.damagePercent > 0 || buffValue.damageReceivePercent > 0)
					{
						lastTime *= (1 + ownerUnit.battle.buffTimeFactor.value);
					}
				}
				#endregion

				#region move component
				if (ownerUnit.move)
				{
					ownerUnit.move.speedBuffPercentFactor += buffValue.moveSpeedPercent;
				}
				#endregion

				#region common value
				// silent 
				if (buffValue.isSilent)
				{
					ownerUnit.isSilent = true;
				}
				
				// stun
				if (buffValue.isStunned)
				{
					ownerUnit.isStunned = true;
				}
				
				//Immune
				if (buffValue.isControlImmune)
				{
					// Immunity cancels silence and stun already on the unit, including any this
					// same buff just set.
					ownerUnit.isControlImmnue = true;

					ownerUnit.isSilent = false;
					ownerUnit.isStunned = false;
				}

				//Ignore Armor
				if(buffValue.AttackIgnoreArmor && ownerUnit.battle)
				{
					// While active, the owner's attacks use Pure damage.
					ownerUnit.battle.damageType = DamageType.Pure;
				}
				#endregion
			}
		}
		
		public override void OnBuffRemove ()
		{
			if (ownerUnit)
			{
				#region battle component
				if (ownerUnit.battle)
				{
					ownerUnit.battle.attackSpeedFactor 	-= buffValue.attackSpeedPercent;
					ownerUnit.battle.armor 				-= buffValue.armor;
					ownerUnit.battle.fullHp 			-= buffValue.hp;
					// Taking the hp back can bring current hp to zero; e.g. 30/150 minus 50 clamps
					// to 0/100.
					ownerUnit.battle.hp 				-= buffValue.hp;
					ownerUnit.battle.hp = Mathf.Clamp(ownerUnit.battle.hp, 0, ownerUnit.battle.fullHp);
					ownerUnit.battle.damagePercentFactor 	-= buffValue.damagePercent;
					ownerUnit.battle.damageReceiveFactor 	-= buffValue.damageReceivePercent;
					
					if(buffValue.attackSpeedPercent > 0 || buffValue.hp > 0 || buffValue.armor > 0 || buffValue.damagePercent > 0 || buffValue.damageReceivePercent > 0)
					{
						// Duration is divided before this buff's buffTimeFactor is removed, the
						// reverse of OnBuffAdd, so with an otherwise unchanged factor lastTime
						// returns to its configured value.
						lastTime /= (1 + ownerUnit.battle.buffTimeFactor.value);
					}
					ownerUnit.battle.buffTimeFactor 	-= buffValue.buffTimeFactor;
				}
				#endregion
				
				#region move component
				if (ownerUnit.move)
				{
					ownerUnit.move.speedBuffPercentFactor -= buffValue.moveSpeedPercent;
				}
				#endregion
				
				#region common value
				// silent 
				if (buffValue.isSilent)
				{
					// Flags are plain booleans, so removal clears them even if another buff still
					// applies them; that buff's OnBuffUpdate sets them again.
					ownerUnit.isSilent = false;
				}
				
				// stun
				if (buffValue.isStunned)
				{
					ownerUnit.isStunned = false;
				}
				
				// immune
				if (buffValue.isControlImmune)
				{
					ownerUnit.isControlImmnue = false;
				}

				//Ignore Armor
				if(buffValue.AttackIgnoreArmor && ownerUnit.battle)
				{
					ownerUnit.battle.damageType = DamageType.Default;
				}
				#endregion
			}
			
			base.OnBuffRemove ();
		}
		
		public override void OnBuffUpdate ()
		{
			if (ownerUnit)
			{
				// silent
				if (buffValue.isSilent)
				{
					ownerUnit.isSilent = true;
				}
				
				// stun
				if (buffValue.isStunned)
				{
					ownerUnit.isStunned = true;
				}
			}
			
			base.OnBuffUpdate ();
		}
	}
}
