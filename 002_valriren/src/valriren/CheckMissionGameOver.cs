/*
 * True when the main mission has completed or failed. It also returns true when no
 * MissionController instance exists.
 */
using NodeCanvas;
using UnityEngine;
using valriren;

namespace valriren
{
	[Category("#Siege.Mission")]
	[Name("Check GameOver")]
	public class CheckMissionGameOver : ConditionTask
	{
		override protected string info {
			get {
				return "Check GameOver";
			}
		}

		override protected string OnInit ()
		{
			return base.OnInit ();
		}

		override protected bool OnCheck () {
			if (MissionController.Instance) {
				return MissionController.Instance.MainMissionStatus == MissionStatus.complete || 
				MissionController.Instance.MainMissionStatus == MissionStatus.fail;
			}
			return true;
		}
	}
}
