/*
 * Adds a hint for the assigned trap trigger through HintManager with the animation and minimap
 * flags. It skips the call when the trigger or the manager is missing, and ends either way.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	[Category("#Siege.Hint")]
	[Name("Hint Triger Unit")]
	public class Action_HintTrigerUnit : ActionTask
	{
		public TrapTrigger triger;

		public bool isPlayOverTimeAnim = true;
		public bool isShowInMiniMap = true;

		protected override void OnExecute()
		{
			if (triger != null && HintManager.Instance != null)
			{
				HintManager.Instance.AddTrigerHint (triger, isPlayOverTimeAnim, isShowInMiniMap);
			}
			EndAction();
		}
	}
}
