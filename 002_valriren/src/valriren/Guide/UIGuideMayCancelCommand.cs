/*
 * Guide command that game events can cancel instead of a player click. For US_Schoolfield_Instant
 * and US_Schoolfield_UseDiamond it listens for the defense progress bar finishing. For the two
 * unit variants it listens to the unit-creation-finished event. Either event sets the cancelled
 * flag and raises OnGuideCancel. OnGuideEnd removes whatever the constructor subscribed.
 */
using UnityEngine;

namespace valriren.Guide
{
	public class UIGuideMayCancelCommand: UIGuideCommand 
	{
		object mArg;
		public UIGuideMayCancelCommand(GuideIDEnum id) :this(id, null)
		{
		}

		public UIGuideMayCancelCommand(GuideIDEnum id, object arg) :base(id)
		{
			mArg = arg;
			switch (id)
			{
			case GuideIDEnum.US_Schoolfield_Instant:
			case GuideIDEnum.US_Schoolfield_UseDiamond:
			{
				// With no defense UI present, nothing is subscribed; Terminate checks the instance
				// again before unsubscribing.
				if (UI_Defense.Instance)
				{ 

				   UI_Defense.Instance.m_progress.OnProgressDone += HandleOnProgressDone;
				}
				break;
			}
			case GuideIDEnum.US_Schoolfield_UnitInstant:
			case GuideIDEnum.US_Schoolfield_UnitUseDiamond:
			{
				MilitaryAssignmentMgr.GetInstance().m_allUnitFinishCreatedEvent += HandleOnUnitFinish;
				break;
			}
			}
		}

		public override void OnGuideEnd ()
		{
			base.OnGuideEnd ();
			// Unsubscribing here ties the listeners' lifetime to the guide's end and releases the
			// stored argument.
			Terminate();
		}

		void HandleOnProgressDone()
		{
			bCanceld = true;
			OnGuideCancel();
		}

		void HandleOnUnitFinish(TeamLeaderID tl)
		{
			var ui = mArg as UI_TeamConfig;
			// The alert is closed only when the argument is a UI_TeamConfig whose leader matches
			// the finished unit.
			if (ui && ui.GetLeader() == tl)
			{
				bCanceld = true;
				OnGuideCancel();
				ui.CloseAlert();
			}
			else
			{
				// A mismatch is logged but still cancels the guide; the alert is simply not
				// closed.
				UniLog.LogError("UIGuideMayCancelCommand.HandleOnUnitFinish: mArg is not UI_TeamConfig, or tl <> ui.GetLeader()");
				bCanceld = true;
				OnGuideCancel();
			}
		}

		void Terminate()
		{
			switch (mGuideId)
			{
			case GuideIDEnum.US_Schoolfield_Instant:
			case GuideIDEnum.US_Schoolfield_UseDiamond:
				{
					if (UI_Defense.Instance)
					{ 
						UI_Defense.Instance.m_progress.OnProgressDone -= HandleOnProgressDone;
					}
					break;
				}
			case GuideIDEnum.US_Schoolfield_UnitInstant:
			case GuideIDEnum.US_Schoolfield_UnitUseDiamond:
				{
					MilitaryAssignmentMgr.GetInstance().m_allUnitFinishCreatedEvent -= HandleOnUnitFinish;
					break;
				}
			}
			mArg = null;
		}
	}
}
