/*
 * Adds a destroy hint through HintManager, passing the three display flags. The hint goes to the
 * assigned unit, or to every unit CheckUnit returns. Nothing happens without a HintManager, and
 * the action ends either way.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	[Category("#Siege.Hint")]
	[Name("Hint Destroy Unit")]
	public class Action_HintDestroyUnit : Action_HintCheckUnit
	{
		public bool isPlayOverTimeAnim = true;
		public bool isStayFocus = true;
		public bool isShowInMiniMap = true;

		protected override void OnExecute()
		{
			if (HintManager.Instance != null)
			{
                // An assigned unit takes precedence, and the alias and ID list are then ignored.
                if (unit != null)
                {
                    HintManager.Instance.AddDestroyHint(unit, isPlayOverTimeAnim, isStayFocus, isShowInMiniMap);
                }
                else
                {
                    // An empty result adds no hints.
                    List<BaseUnit> resultList = CheckUnit();
                    foreach (BaseUnit u in resultList)
                    {
                        HintManager.Instance.AddDestroyHint(u, isPlayOverTimeAnim, isStayFocus, isShowInMiniMap);
                    }
                }
			}
			EndAction();
		}
	}
}
