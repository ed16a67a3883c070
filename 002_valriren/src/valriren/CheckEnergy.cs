/*
 * Compares an ArmsTree unit's energy with a blackboard value, as raw energy or as energyPercent
 * according to m_category. The comparison type is passed to SiegeCompratison.Check.
 */
using UnityEngine;
using NodeCanvas;
using valriren;

namespace valriren
{
	[Name("Check ArmsTree Energy")]
	[Category("#Siege.Unit")]
	public class CheckEnergy : UnitConditionTask
	{
		public valriren.SiegeCompratisonCategory m_category;
		public valriren.SiegeCompratisonTypes m_compareType = valriren.SiegeCompratisonTypes.LessOrEqual;
		public NodeCanvas.Variables.BBFloat m_value = new NodeCanvas.Variables.BBFloat();

		protected override string info {
			get {
				return string.Format("Check Energy[{0}] [{1}] [{2}]", m_category, m_compareType, m_value);
			}
		}

		protected override string OnInit ()
		{
			return base.OnInit ();
		}

		protected override bool OnCheck ()
		{
			Unit_ArmsTree ArmsTree = agentUnit as Unit_ArmsTree;
			// An agent unit that is not a Unit_ArmsTree makes the check fail.
			if (!ArmsTree) {
				return false;
			}
			if (m_category == valriren.SiegeCompratisonCategory.value) {
				return valriren.SiegeCompratison.Check<float>(m_compareType, ArmsTree.energy, this.m_value.value);
			}
			if (m_category == valriren.SiegeCompratisonCategory.percent) {
				return valriren.SiegeCompratison.Check<float>(m_compareType, ArmsTree.energyPercent, this.m_value.value);
			}
			// Reached only for categories other than value and percent.
			return false;
		}
	}
}
