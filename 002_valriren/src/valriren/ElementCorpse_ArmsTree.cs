/*
 * A corpse for an arms tree keeps healing after death. It adds a detector sized from healRange,
 * and on each update it has the stored tree heal the highest-weighted unit in sight. Nothing
 * happens if the dead unit was not a Unit_ArmsTree.
 */
using UnityEngine;
using valriren;

namespace valriren
{
	public class ElementCorpse_ArmsTree : ElementCorpse
	{
		protected Unit_ArmsTree armsTree;

		public float healRange = 200f;

		protected UnitTargetWeight_HealTarget healWeight = new UnitTargetWeight_HealTarget();

		public override void SetUnit(BaseUnit u)
		{
			base.SetUnit(u);
			armsTree = (u as Unit_ArmsTree);
		}

		protected override void InitGridTrigger()
		{
			RemoveAllGridTirgger();
			detectorGT = CreateDetector(rangeOfDetectorGT);
			detectedGT = CreateDetected();
		}

		protected override int rangeOfDetectorGT
		{
			get
			{
				// Heal range in grid cells, truncated. If SiegeConfig.gridSize were 64, 200 / 64 =
				// 3.125 would give 3.
				return (int)(healRange / SiegeConfig.gridSize);
			}
		}

		protected override void CleanUp()
		{
			armsTree = null;
			base.CleanUp();
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			UpdateHeal();
		}

		protected void UpdateHeal()
		{
			if (armsTree == null)
			{
				return;
			}
			BaseUnit healTarget = GetHealTarget();
			if (healTarget == null)
			{
				return;
			}
			armsTree.energy = 100f;
			// Energy is set to 100 on every update that finds a target, right before each Heal
			// call.
			armsTree.Heal(healTarget.gameObject);
		}

		protected BaseUnit GetHealTarget()
		{
			if (healWeight == null)
			{
				healWeight = new UnitTargetWeight_HealTarget();
			}
			// Targets are weighed with the dead tree as the agent, over unitsInSight; the result
			// stays null when nothing is chosen.
			healWeight.agent = armsTree;
			BaseUnit result = null;
			healWeight.GetHighestWeightUnit(unitsInSight, ref result);
			return result;
		}
	}
}
