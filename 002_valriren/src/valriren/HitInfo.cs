using UnityEngine;

namespace valriren
{
	public sealed class HitInfo
	{
		public BattleComponent	from;
		public BattleComponent	to;
		public float 			hitValue;				// final value handling any modifier logic
		public DamageSource 	damageSource;			// Are we attacking from melee or ranged weapon?
		public Buff 			hitBuff;				// The buff to release on a succesfull hit
		public float 			hitBuffProbability;		// What are the chances to release that buff on success
		public DamageType 		damageType;
		public int 				weaponIndex;			// What number weapon are we using
		
		
		public HitInfo(BattleComponent bcFrom, BattleComponent bcTo)
		{
			InitParam(bcFrom, bcTo);
		}
		
		public HitInfo()
		{
			Reset();
		}
		
		/// <summary>
		/// Each read draws a new PseudoRandom.value, so read it once per hit to get a single roll.
		/// </summary>
		public bool checkBuffProbability
		{
			get {return PseudoRandom.value < hitBuffProbability;}
		}
		
		
		public void Reset()
		{
			from 				= null;
			to 					= null;
			hitValue 			= 0.0f;
			damageSource		= DamageSource.Default;
			hitBuff 			= null;
			hitBuffProbability	= 0.0f;
			damageType 			= DamageType.Default;
			weaponIndex			= 0;
		}
		
		
		/// <summary>
		/// Reset runs first so damageSource, which is never taken from bcFrom, stays Default. With
		/// a null bcFrom every other field also keeps its reset value. Returns this so a call can
		/// be chained.
		/// </summary>
		public HitInfo	InitParam(BattleComponent bcFrom, BattleComponent bcTo = null)
		{
			Reset();
			
			from = bcFrom;
			to = bcTo;

			if (from != null)
			{
				hitValue 			= from.finalDamage;
				hitBuff				= from.hitBuff;
				hitBuffProbability	= from.hitBuffProbability;
				damageType			= from.damageType;				
				weaponIndex			= from.weaponIdx;
			}
			else
			{
				hitValue			= 0.0f;
				hitBuff 			= null;
				hitBuffProbability	= 0.0f;
			}
				
			return this;
		}
		
	} // end class HitInfo
}
