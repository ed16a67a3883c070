/*
 * Returns a blackboard object to the pool, then clears the variable so a second run finds null and
 * does nothing. The action succeeds whether or not an object was held.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[NodeCanvas.Category("#Siege.Action")]
	[NodeCanvas.Name("Destroy GameObject")]
	public class Action_DestroyGameObject : NodeCanvas.ActionTask
	{
		public BBGameObject go;

		protected override string info
		{
			get
			{
				if (go == null || go.value == null)
				{
					return "Destroy GameObject Null";
				}
				return "Destroy GameObject " + go.value.name;
			}
		}

		protected override void OnExecute()
		{
			if (go.value != null)
			{
				PoolUtil.DestroyWithPool(go.value);
				go.value = null;
			}
			EndAction(true);
		}
	}
}
