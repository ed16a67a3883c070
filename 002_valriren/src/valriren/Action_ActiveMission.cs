/*
 * Enables or disables a mission object using the inherited set-active behavior unchanged. Only the
 * editor label is customized: a green Enable or red Disable followed by the target's name, or a
 * red warning when no target is set.
 */
using System;
using ParadoxNotion.Design;
using valriren;
using UnityEngine;
using NodeCanvas.Framework;
using Object = UnityEngine.Object;

namespace valriren
{
	[Category("#Siege.Level/Mission")]
	[Name("Enable(Disable) Mission")]
	public class Action_ActiveMission : Action_SetGameObjectActiveBase
	{
		protected override string info
		{
			get
			{
				if (targetGameObject)
				{
					return (toActive ? "<color=#00ff00ff>Enable" : "<color=#ff0000ff>Disable") + "</color> Mission: " +
					       targetGameObject.name;
				}
				return "<color=#ff0000ff>Mission Not Set</color>";
			}
		}

		protected override string OnInit()
		{
			return base.OnInit();
		}
	}
}
