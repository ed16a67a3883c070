/*
 * Marks the guide for the currently loaded level as done by saving a flag keyed by that level's
 * index, then succeeds immediately.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;
using valriren;

namespace Guide
{
	[NodeCanvas.Category("#Siege.DeprecatedActions")]
	[NodeCanvas.Name("Guide End")]
	public class Action_GuideEnd : ActionTask
	{
		protected override void OnAwake()
		{
		}
		
		protected override void OnExecute()
		{
			SiegePrefs.SaveLevelGuideFlag(Application.loadedLevel);
			EndAction(true);
		}
		
		protected override string info
		{
			get
			{
				return "Guide End";
			}
		}
	}
}
