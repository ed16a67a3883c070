/*
 * Looks up units by the given ID and stores the first one's object in saveAs. When no unit is
 * found, saveAs keeps its previous value. The result list is a field passed by ref, so it is
 * reused across runs.
 */
using UnityEngine;
using System.Collections.Generic;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[NodeCanvas.Category("#Siege.Action")]
	[NodeCanvas.Name("Get Unit By ID")]
	public class Action_GetUnitByID : ActionTask
	{
		public string unitID;
		public BBGameObject saveAs;

		protected List<BaseUnit> result = new List<BaseUnit>();

		protected override string info
		{
			get
			{
				return "Get Unit=" + unitID;
			}
		}

		protected override void OnExecute()
		{
			if (this.saveAs != null)
			{
                UnitManager.GetUnitsByID(unitID, ref result);
				if (result.Count > 0)
				{
					this.saveAs.value = result[0].gameObject;
				}
			}

			EndAction(true);
		}
	}
}
