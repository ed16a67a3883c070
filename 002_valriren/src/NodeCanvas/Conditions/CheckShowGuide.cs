/*
 * Condition that returns the guide flag stored in SiegePrefs for the index of the currently loaded
 * scene.
 */
using NodeCanvas;
using UnityEngine;

namespace NodeCanvas.Conditions
{
	[Name("Check Show Guide")]
	[Category("#Siege.Level")]
	public class CheckShowGuide:ConditionTask
	{
		protected override string info
		{
			get
			{
				return base.info;
			}
		}

		protected override string OnInit()
		{
			return base.OnInit();
		}

		protected override bool OnCheck()
		{
			return valriren.SiegePrefs.GetLevelGuideFlag(Application.loadedLevel);
		}
	}
}
