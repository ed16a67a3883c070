/*
 * Builds up a corrupted-HP amount on the owning unit and converts the unit to the sender's tag
 * once that amount reaches the unit's final HP. OnBuffAdd captures the sender's tag and the unit,
 * attaches an Effect_Corruption component and adds the level's starting amount. Each OnBuffOverlap
 * raises buffLevel and adds that level's amount again. Every OnBuffUpdate grows corruptedHp by the
 * per-second speed, lowers attack and move speed in 20% steps, and spawns the wrap effect when all
 * HP is corrupted. The conversion runs in OnEnable only when isCorrupting is already set.
 */
using UnityEngine;

namespace valriren
{
	public class Debuff_ArmsCorruptor : Buff_CommonValue
	{
		protected Effect_Corruption corrutionEffect;

		protected Unit unit;

		public GameObject corruptionWrapEffect;

		public float corruptedHp;

		public float[] corruptSpeedForLevels;

		public float[] corruptHpAddForLevels;

		protected float defaultCorruptSpeedPerLevel = 10f;

		/// <summary>
		/// Starts as SiegeConfig.tagOfAI, is replaced by the sender's tag in OnBuffAdd, and becomes
		/// the unit's Tag on conversion.
		/// </summary>
		protected string corruptorTag = SiegeConfig.tagOfAI;

		/// <summary>
		/// Once true, updates stop adding corruption and OnBuffRemove leaves the corruption effect
		/// on the unit.
		/// </summary>
		private bool isCorrupting;

		[HideInInspector]
		public int buffLevel = 1;

		public float debuffValue;

		/// <summary>
		/// Each full 20% of fullHp that is corrupted subtracts 0.15 from the attack speed and move
		/// speed factors; see UpdateDebuffValue.
		/// </summary>
		private float percentPerLevel = 0.2f;

		private float debuffValuePerLevel = -0.15f;

		protected float currentCorruptSpeed
		{
			get
			{
				// The lookup indexes buffLevel - 1, so levels 1 up to Length use the table and
				// higher levels use the per-level default, e.g. level 3 gives 30 per second.
				if (buffLevel >= 0 && buffLevel <= corruptSpeedForLevels.Length)
				{
					return corruptSpeedForLevels[buffLevel - 1];
				}
				return defaultCorruptSpeedPerLevel * (float)buffLevel;
			}
		}

		/// <summary>
		/// This amount is added on add and on each overlap. Levels past the table use twice the
		/// current speed, e.g. level 3 with no table entries gives 10 * 3 * 2 = 60.
		/// </summary>
		protected float corruptHpAddOfCurrentLevel
		{
			get
			{
				if (buffLevel >= 0 && buffLevel <= corruptHpAddForLevels.Length)
				{
					return corruptHpAddForLevels[buffLevel - 1];
				}
				return currentCorruptSpeed * 2f;
			}
		}

		public float corruptedHpPercent
		{
			get
			{
				// Returns 0 when the unit or its battle is missing or fullHp is 0, which avoids a
				// division by zero.
				if (unit != null && unit.battle != null && unit.battle.fullHp != 0f)
				{
					return corruptedHp / unit.battle.fullHp;
				}
				return 0f;
			}
		}

		public override void OnBuffAdd()
		{
			base.OnBuffAdd();
			if (sender != null)
			{
				// The tag is read here, before the sender reference is cleared at the end of this
				// method.
				corruptorTag = sender.tag;
			}
			unit = ownerUnit as Unit;
			corrutionEffect = AddCorruptionEffect();
			corruptedHp += corruptHpAddOfCurrentLevel;
			sender = null;
		}

		public override void OnBuffRemove()
		{
			// While corrupting, the Effect_Corruption component stays on the unit. Otherwise it is
			// destroyed. The speed penalty is taken back in both cases.
			if (!isCorrupting)
			{
				RemoveCorruptionEffect(corrutionEffect);
			}
			RemoveDebuffValue();
			base.OnBuffRemove();
		}

		public override void OnBuffUpdate()
		{
			base.OnBuffUpdate();
			if (!isCorrupting)
			{
				// For example, at 30 per second over a 0.5 second frame this adds 15.
				corruptedHp += currentCorruptSpeed * PvpTime.deltaTime;
				UpdateDebuffValue();
				if (null != unit && (bool)corrutionEffect)
				{
					// Divides by finalHp, the same figure isAllHpCorrupted compares against, so
					// the effect value reaches 1 when conversion starts.
					corrutionEffect.SetEffectValue(corruptedHp / unit.battle.finalHp);
				}
				if (isCorruptiable && !isCorrupting)
				{
					StartCorruption();
				}
			}
		}

		public override void OnBuffOverlap()
		{
			// The level is raised first, so the added amount comes from the new level.
			buffLevel++;
			corruptedHp += corruptHpAddOfCurrentLevel;
		}

		public int maxLevel
		{
			get
			{
				// The unit's sizeType cast to int, or UnitSize.None when there is no unit.
				return (int)((!(unit != null)) ? UnitSize.None : unit.sizeType);
			}
		}

		public bool isMaxLevel
		{
			get
			{
				return buffLevel >= maxLevel;
			}
		}

		public bool isAllHpCorrupted
		{
			get
			{
				if (unit == null || unit.battle == null)
				{
					return false;
				}
				return unit.battle.finalHp <= corruptedHp;
			}
		}

		public bool isCorruptiable
		{
			get
			{
				return isAllHpCorrupted;
			}
		}

		protected void StartCorruption()
		{
			// Without a unit or a wrap effect prefab, the buff removes itself instead of
			// converting.
			if (unit == null || corruptionWrapEffect == null)
			{
				OnBuffRemove();
				return;
			}
			// This is set before the effect is created, so later updates stop adding corruption.
			isCorrupting = true;
			GameObject gameObject = EffectManager.CreateEffect(owner, corruptionWrapEffect);
			if ((bool)gameObject)
			{
				ArmsCorruptorWrapEffect component = gameObject.GetComponent<ArmsCorruptorWrapEffect>();
				if ((bool)component)
				{
					// The wrap effect is spawned on owner and told which unit it wraps.
					component.SetUnit(ownerUnit);
				}
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Conversion sets the effect to full, refills HP to fullHp, hands the unit the stored
			// tag, disables any FOWRevealer on this object and removes the buff.
			if (isCorrupting)
			{
				if ((bool)corrutionEffect)
				{
					corrutionEffect.SetEffectValue(1f);
				}
				unit.battle.hp = unit.battle.fullHp;
				unit.Tag = corruptorTag;
				FOWRevealer component = GetComponent<FOWRevealer>();
				if (component != null)
				{
					component.enabled = false;
				}
				OnBuffRemove();
			}
		}

		protected Effect_Corruption AddCorruptionEffect()
		{
			if ((bool)unit)
			{
				// NGUITools.AddMissingComponent reuses an existing Effect_Corruption on the unit,
				// so repeated adds do not stack components.
				return NGUITools.AddMissingComponent<Effect_Corruption>(unit.gameObject);
			}
			return null;
		}

		protected void RemoveCorruptionEffect(Effect_Corruption effect)
		{
			if ((bool)effect)
			{
				Object.Destroy(effect);
			}
		}

		private int debuffValueLevel
		{
			get
			{
				// Truncating division, e.g. a 0.45 corrupted fraction gives 0.45 / 0.2 = 2.25,
				// which becomes level 2.
				return (int)(corruptedHpPercent / percentPerLevel);
			}
		}

		protected void UpdateDebuffValue()
		{
			// For example, level 2 gives 2 * -0.15 = -0.3, and the factors change only when this
			// value differs from the one already applied.
			float num = (float)debuffValueLevel * debuffValuePerLevel;
			if (num != debuffValue)
			{
				if ((bool)ownerUnit)
				{
					if ((bool)ownerUnit.battle)
					{
						// The old value is taken back and the new one applied, so a step from
						// -0.15 to -0.3 moves each factor by a net -0.15.
						ownerUnit.battle.attackSpeedFactor -= debuffValue;
						ownerUnit.battle.attackSpeedFactor += num;
					}
					if ((bool)ownerUnit.move)
					{
						ownerUnit.move.speedBuffPercentFactor -= debuffValue;
						ownerUnit.move.speedBuffPercentFactor += num;
					}
				}
				// Stored even when the owner or its components are missing, so RemoveDebuffValue
				// later undoes exactly this value.
				debuffValue = num;
			}
		}

		protected void RemoveDebuffValue()
		{
			// Undoes whatever UpdateDebuffValue last applied and resets the stored value to 0.
			if (debuffValue != 0f)
			{
				if ((bool)ownerUnit)
				{
					if ((bool)ownerUnit.battle)
					{
						ownerUnit.battle.attackSpeedFactor -= debuffValue;
					}
					if ((bool)ownerUnit.move)
					{
						ownerUnit.move.speedBuffPercentFactor -= debuffValue;
					}
				}
				debuffValue = 0f;
			}
		}
	}
}
