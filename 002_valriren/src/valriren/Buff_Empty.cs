/*
 * A buff with no effect beyond the base timing and visual effect.
 */
using UnityEngine;

namespace valriren
{
	public class Buff_Empty : Buff
	{
		#region buff interface
		public override void OnBuffAdd ()
		{
			base.OnBuffAdd ();
		}

		#endregion
	}
}
