/*
 * Activates or deactivates the object held in a blackboard variable, does nothing when it is null,
 * and always succeeds.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[NodeCanvas.Category("#Siege.Action")]
	[NodeCanvas.Name("Enable Object")]
	public class Action_EnableObject : ActionTask
	{
		public BBGameObject obj;
		public bool isEnable;

		protected override void OnExecute()
		{
			if( obj.value != null )
			{
				obj.value.SetActive(isEnable);
			}
			EndAction(true);
		}
	}
}
