/*
 * Removes hints through HintManager, from the assigned unit or else from each unit matched by
 * CheckUnit. The action ends even when no HintManager exists.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	[Category("#Siege.Hint")]
	[Name("Hint Remove Unit")]
	public class Action_HintRemoveUnit : Action_HintCheckUnit
	{
		protected override void OnExecute()
		{
			if (HintManager.Instance != null)
			{
                // The alias search runs only when no unit is assigned.
                if (unit != null)
                {
                    HintManager.Instance.RemoveHint(unit);
                }
                else
                {
                    List<BaseUnit> resultList = CheckUnit();
                    foreach (BaseUnit u in resultList)
                    {
                        HintManager.Instance.RemoveHint(u);
                    }
                }
			}
			EndAction();
		}
	}
}
