/*
 * Skeleton task that succeeds on its first execute. Its info and update only defer to the base
 * class.
 */
using UnityEngine;
using NodeCanvas;

namespace valriren
{
	[Name("")]
	[Category("#Siege.Action")]
	public class Action_Template : ActionTask
	{
		protected override string info
		{
			get
			{
				return base.info;
			}
		}

		protected override void OnExecute()
		{
			EndAction(true);
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
		}
	}
}
