/*
 * Stores the current touch position on the map from Util2D into a blackboard vector when one is
 * assigned, and always succeeds.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[NodeCanvas.Category("#Siege.Action")]
	[NodeCanvas.Name("Get TouchPosition")]
	public class Action_GetTouchPosition : ActionTask
	{
		public BBVector saveAs;
		
		protected override string info
		{
			get
			{
				return base.info;
			}
		}
		
		protected override void OnExecute()
		{
			if( saveAs != null )
			{
				saveAs.value = Util2D.touchPositionOnMap;
			}
			EndAction(true);
		}
	}
}
