/*
 * Condition that compares the agent unit's relation to the unit on the checkTarget object with the
 * chosen relationship.
 */
using NodeCanvas;
using valriren;
using UnityEngine;

namespace NodeCanvas.Conditions
{
	[Category("#Siege.Unit")]
	[Name("Check Unit Relationship")]
	public class CheckUnitRelationship:ConditionTask
	{
		protected BaseUnit unit;
		public RelationShip relation      = RelationShip.Friend;
		public NodeCanvas.Variables.BBGameObject checkTarget = new NodeCanvas.Variables.BBGameObject();

		protected override string info
		{
			get { return base.info; }
		}

		protected override bool OnCheck()
		{
			if (unit == null || checkTarget == null || checkTarget.value == null)
				return false;
			// Undefine acts as a wildcard: any non-null target passes.
			if (relation == RelationShip.Undefine)
				return true;
			return relation == unit.GetRelation(UnitManager.GetUnit(checkTarget.value));
		}

		protected override string OnInit()
		{
			// The agent's unit is resolved once at init.
			unit = agent == null?null:UnitManager.GetUnit(agent.gameObject);
			return base.OnInit();
		}
	}
}
