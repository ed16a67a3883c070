/*
 * Puts the level into a view-only state in one frame. It hides all player UI, disables touch
 * response and deactivates each listed mission object, skipping null entries, then reports
 * success.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;

namespace valriren
{
	[Name("Read Only")]
	[Category("#Siege.Level/UI")]
	public class Action_GameReadOnly : ActionTask
	{	
		public List<GameObject> missions = new List<GameObject>();

		protected override string info
		{
			get { return "Read Only"; }
		}

		protected override void OnExecute()
		{
			UI_Battle.SetPlayerUI(false,PlayerUIEnum.all);
			UI_Battle.SetTouchRespond(false);

			foreach (var m in missions)
			{
				if (m)
				{
					m.SetActive(false);
				}
			}

			EndAction(true);
		}
	}
}
