/*
 * Activates a UI guide by id through GuideController and reports success in the same frame. The
 * build variant shows buildingId in its label, and its OnExecute only reports success without
 * calling GuideController.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

namespace valriren.Guide
{
	[Category("#Siege.Level/Guide")]
	[Name("Active UIGuide")]
	public class Action_ActiveUIGuide : ActionTask
	{
		public GuideIDEnum id;

		protected override string info
		{
			get
			{
				return string.Format("Active UIGuide {0}", id);
			}
		}

		protected override void OnExecute()
		{
			GuideController.Active(id);
			EndAction(true);
		}
	}

	[Category("#Siege.Level/Guide")]
	[Name("Active Build Guide")]
	public class Action_ActiveUIGuide_Build : Action_ActiveUIGuide
	{
		public UnitIDEnum buildingId;

		protected override string info
		{
			get
			{
				return string.Format("Active Build Guide {0}", buildingId);
			}
		}

		protected override void OnExecute()
		{
			EndAction(true);
		}
	}
}
