/*
 * Guide step for choosing a team: OnStart finds the scene's team touch handler and registers this
 * step with UIGuide, which calls OnExecute on a guided tap.
 */
using UnityEngine;

namespace valriren.Guide
{
	/// <summary>
	/// 选择阵营的引导
	/// </summary>
	[AddComponentMenu("Siege/Guide/Select Team")]
	public class GuideSelectTeam : GuideBase
	{
		UI_TouchOnTeam mTouch;

		public override GuideName guideName
		{
			get
			{
				return GuideName.SelectTeam;
			}
		}

		protected override void OnStart ()
		{
			base.OnStart ();

			mTouch = FindObjectOfType<UI_TouchOnTeam> ();

			UIGuide.Instance.StartGuide (this);
		}

		public override void OnExecute ()
		{
			Team team = mTouch.TouchToSelectTeam (Input.mousePosition);

			// A tap that hits no team leaves the guide running for another try.
			if (team) {
				UniLog.Log ("OnSelectTeam.TOUCH @ GUIDE AREA !!!");

				StopGuide ();
			} else {
				UniLog.Log ("OnSelectTeam.TOUCH @ INVALID AREA !!!");
			}
		}
	}
}
