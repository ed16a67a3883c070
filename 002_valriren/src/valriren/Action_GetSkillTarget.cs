/*
 * Copies the agent's current skill targets into blackboard variables: the whole list, its first
 * element and the target position. The agent must be a skill user with an active skill. Otherwise,
 * or with no agent at all, the action fails without writing anything.
 */
using UnityEngine;
using System.Collections.Generic;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[NodeCanvas.Name("Get Skill Target")]
	[NodeCanvas.Category("#Siege.Skill")]
	public class Action_GetSkillTarget : ActionTask
	{
		public BBGameObjectList targetList = new BBGameObjectList();
		public BBGameObject target = new BBGameObject();
		public BBVector targetPos = new BBVector();

		protected override string info
		{
			get
			{
				string varInfo = string.Empty;
				if (!string.IsNullOrEmpty(this.target.dataName))
				{
					varInfo += string.Format("[{0}]", this.target.dataName);
				}
				if (!string.IsNullOrEmpty(this.targetList.dataName))
				{
					varInfo += string.Format("[{0}]", this.targetList.dataName);
				}
				if (!string.IsNullOrEmpty(this.targetPos.dataName))
				{
					varInfo += string.Format("[{0}]", this.targetPos.dataName);
				}
				return string.Format("GetSkillTarget {0}", varInfo);
			}
		}

		protected override void OnExecute()
		{
			if (this.agent == null)
			{
				EndAction(false);
				return;
			}
			ISkillUser skillAgent = this.agent as ISkillUser;
			if (skillAgent != null && skillAgent.currentSkill != null)
			{
				List<GameObject> targetObjList = skillAgent.currentSkill.GetSkillTargetObjList();
				if (this.targetList != null)
				{
					// The list is stored as returned by the skill; the assignment does not copy
					// it.
					this.targetList.value = targetObjList;
				}
				if (this.target != null)
				{
					// An empty or null list clears the single target instead of leaving a stale
					// one.
					if (targetObjList != null && targetObjList.Count > 0)
					{
						this.target.value = targetObjList[0];
					}
					else
					{
						this.target.value = null;
					}
				}
				if (this.targetPos != null)
				{
					this.targetPos.value = skillAgent.currentSkill.GetSkillTargetPos();
				}
				EndAction(true);
			}
			else
			{
				EndAction(false);
			}
		}
	}
}
