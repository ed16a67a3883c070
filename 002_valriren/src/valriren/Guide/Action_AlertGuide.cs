/*
 * Shows the guide id as an alert, passing the force flag, and reports success at once without
 * waiting for the alert to close.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace valriren.Guide
{
	[Category("#Siege.Level/Guide")]
	[Name("Show Guide As Alert")]
	public class Action_AlertGuide : ActionTask
	{
		public GuideIDEnum id;
		public bool force;

		protected override string info
		{
			get
			{
				return string.Format("Show Guide As Alert\n{0}", id);
			}
		}

		protected override string OnInit()
		{
			return base.OnInit();
		}

		protected override void OnExecute()
		{
			UI_GuideAlert.Show(id, force);
			EndAction(true);
		}
	}
}
