/*
 * Counts unit events of one kind in a blackboard integer. OnUnitEvent adds one for each matching
 * event, and if checkUnitID is set, only for units whose id equals unitID. Execute itself succeeds
 * at once.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;
using System;

namespace valriren
{
	[Category("#Siege.Action")]
	[Name("UnitEvent Statics")]
	public class Action_UnitEventStatics:ActionTask
	{
		public string 		unitID = null;
		public bool 		checkUnitID = true;
		public UnitEvent	eventStatics = UnitEvent.UnitDestroy;
		public BBInt		count;
		protected override void OnExecute()
		{
			EndAction(true);
		}
		
		protected override void OnUpdate()
		{
			base.OnUpdate();
		}


		private void OnUnitEvent(UnitEvent e, BaseUnit u)
		{
			if(e == eventStatics)
			{
				if(checkUnitID)
				{
					if(unitID == u.id)
					{
						count.value++;
					}
				}
				else
				{
					count.value++;
				}
			}
		}
	}
}
