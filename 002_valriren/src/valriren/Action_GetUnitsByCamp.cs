/*
 * Collects the objects of all units tagged with the chosen camp's name into a blackboard list. It
 * can optionally keep only units on screen, and it always succeeds.
 */
using UnityEngine;
using System.Collections.Generic;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[NodeCanvas.Name("Get Units By Camp")]
	[NodeCanvas.Category("#Siege.Action")]
	public class Action_GetUnitsByCamp : ActionTask
	{
		public bool getUnitsInScreen;
		public SiegeCamp camp = SiegeCamp.PlayerAI;
		public BBGameObjectList saveAs = new BBGameObjectList();

		protected List<Unit> units = new List<Unit>();

		protected override string info
		{
			get
			{
                return string.Format("Get Units [{0}] [${1}]", camp, saveAs.dataName);
			}
		}

		protected override void OnExecute()
		{
			// The enum name serves as the tag, so SiegeCamp.PlayerAI looks up units tagged
			// PlayerAI.
			UnitManager.GetUnitsByTag(camp.ToString(), ref units);

            // The output list is cleared first, so it holds only this run's units.
            this.saveAs.value.Clear();
            foreach (Unit unit in units)
            {
                if (getUnitsInScreen && !Util2D.IsInScreen(unit.gameObject))
                    continue;
                this.saveAs.value.Add(unit.gameObject);
            }

            EndAction(true);
        }

		protected override void OnStop()
		{
			// Clearing the cached units on stop drops their references until the next run.
			units.Clear();
			base.OnStop ();
		}
	}
}
