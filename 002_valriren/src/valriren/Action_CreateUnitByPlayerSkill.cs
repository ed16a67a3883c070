/*
 * Given a created object, copies the level of the agent player's current skill onto the BaseUnit
 * on that object. Any missing link, from the object to the skill, stops the copy and leaves the
 * unit's level unchanged.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[NodeCanvas.Category("#Siege.Action")]
	[NodeCanvas.Name("Create Unit By Player Skill")]
	public class Action_CreateUnitByPlayerSkill : Action_CreateGameObject
	{
		protected override void InitData(GameObject go)
		{
			if (go == null)
			{
				return;
			}
			BaseUnit unit = go.GetComponent<BaseUnit>();
			if (unit == null)
			{
				return;
			}
			Player player = this.agent as Player;
			if (player == null)
			{
				return;
			}
			PlayerSkill skill = player.currentSkill as PlayerSkill;
			if (skill == null)
			{
				return;
			}
			unit.level = skill.skillLevel;
		}
	}
}
