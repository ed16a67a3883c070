/*
 * Applies one enabled value to every component in the array, skipping null entries, and succeeds
 * in the same frame.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[NodeCanvas.Name("Enable Components")]
	[NodeCanvas.Category("#Siege.Action")]
	public class Action_EnableComponents : ActionTask
	{
		public MonoBehaviour[] components;
		public bool isEnabled = true;

		protected override void OnExecute()
		{
			foreach (MonoBehaviour comp in components)
			{
				if (comp != null)
				{
					comp.enabled = isEnabled;
				}
			}
			EndAction(true);
		}
	}
}
