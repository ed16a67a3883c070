/*
 * Adds a protect hint through HintManager with the animation and minimap flags. It targets the
 * assigned unit, or otherwise each unit from CheckUnit, and ends whether or not a HintManager
 * exists.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	[Category("#Siege.Hint")]
	[Name("Hint Protect Unit")]
	public class Action_HintProtectUnit : Action_HintCheckUnit
	{
		public bool isPlayOverTimeAnim = true;
		public bool isShowInMiniMap = true;

		protected override void OnExecute()
		{
			if (HintManager.Instance != null)
			{   
                // The alias search runs only when no unit is assigned.
                if (unit != null)
                {
                    HintManager.Instance.AddProtectHint(unit, isPlayOverTimeAnim, isShowInMiniMap);
                }
                else
                {
                    List<BaseUnit> resultList = CheckUnit();
                    foreach (BaseUnit u in resultList)
                    {
                        HintManager.Instance.AddProtectHint(u, isPlayOverTimeAnim, isShowInMiniMap);
                    }
                }
			}
			EndAction();
		}
	}
}
