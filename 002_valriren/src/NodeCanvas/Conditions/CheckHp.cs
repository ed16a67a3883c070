/*
 * Compares a BattleComponent's hit points with m_value, using absolute finalHp or hpPercent
 * according to m_category. When checkAgentHp is set, OnInit replaces the assigned component with
 * the battle of the unit that UnitManager returns for the agent. As a CheckMissionBase, the task
 * stays done once the comparison has passed.
 */
using UnityEngine;
using NodeCanvas.BehaviourTrees;
using valriren;

namespace NodeCanvas.Conditions
{
	[Category("#Siege.Mission/Unit")]
	[Name("Check Hp")]
	public class CheckHp : CheckMissionBase
	{
		public BattleComponent m_battle;
		public SiegeCompratisonCategory m_category;
		public SiegeCompratisonTypes m_compareType = SiegeCompratisonTypes.LessOrEqual;
		public float m_value;
		public bool checkAgentHp = true;

		override protected string info {
			get {
				if (m_battle == null) {
					if (checkAgentHp) {
						return "<color=#008080ff>Check Agent Hp</color>";
					}
					return "<color=#ff0000ff>BattleComponent Not Set</color>";
				}
				if (m_category == SiegeCompratisonCategory.value) {
					return "<color=#008080ff>CheckHp[<color=#ffa500ff><i>"+ m_battle.name +"</i></color>]</color> " + SiegeCompratison.ToFriendlyString(m_compareType)+" <color=#00ff00ff>"+m_value+"</color>";
				}
				// Percent mode multiplies m_value by 100 for display, so an m_value of 0.25 reads
				// 25%.
				return "<color=#008080ff>CheckHp<color=#ffffffff></color>[<color=#ffa500ff><i>"+ m_battle.name +"</i></color>]</color> " + SiegeCompratison.ToFriendlyString(m_compareType)+" <color=#00ff00ff>"+m_value * 100+"%</color>";
			}
		}

		override protected bool DoCheck ()
		{
			// With no component the check fails instead of dereferencing null.
			if (m_battle == null) {
				return false;
			}
			if (m_category == SiegeCompratisonCategory.value) {	
				return SiegeCompratison.Check<float>(m_compareType, m_battle.finalHp, m_value);
			} else {
				return SiegeCompratison.Check<float>(m_compareType, m_battle.hpPercent, m_value);
			}
		}

		override protected string OnInit ()
		{
			// m_battle is overwritten only when the agent maps to a unit; otherwise the inspector
			// value stays.
			if (checkAgentHp && agent != null) {
				var unit = UnitManager.GetUnit(agent.gameObject);
				if (unit) {
					m_battle = unit.battle;
				}
			}
			return base.OnInit ();
		}

		public override string Text ()
		{
			if (m_battle == null) {
				return string.Empty;
			}
			if (m_category == SiegeCompratisonCategory.value) {
				// Shows the target over the current value, so an m_value of 100 with a finalHp of
				// 350 gives 100/350.
				return ColorText(text, m_value + "/" +m_battle.finalHp);
			} else {
				return ColorText(text, m_value + "/" +m_battle.hpPercent);
			}
		}
	}
}
