/*
 * Runs a guide object and waits for it to finish. Init fails with an error string when no guide is
 * assigned. OnExecute subscribes to the guide's OnFinish and then activates its object, and the
 * action stays running until that event ends it. OnStop removes the handler, so repeated runs do
 * not stack subscriptions.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;

namespace valriren.Guide
{
	[Category("#Siege.Level/Guide")]
	[Name("Set Guide")]
	public class Action_ActiveGuide : ActionTask
	{
		public GuideBase guideComponent;

		protected override string info
		{
			get
			{
				if (guideComponent)
				{
					return "<color=#00ff00ff>Active</color> Guide: " + guideComponent.guideName;
				}
				return "<color=#ff0000ff>Guide Not Set</color>";
			}
		}

		protected override string OnInit()
		{
			if (guideComponent == null)
			{
				UniLog.LogError("OnInit : Guide Not Set ERROR.");
				EndAction();
				return "OnInit : Guide Not Set ERROR.";
			}
			return null;
		}

		protected override void OnExecute()
		{
			ShowDialog();
		}

		protected override void OnStop()
		{
			if (guideComponent)
			{
				guideComponent.OnFinish -= HandleOnGuideFinish;
			}
			base.OnStop();
		}

		private void ShowDialog()
		{
			if (guideComponent == null)
			{
				UniLog.LogError("Guide Not Set ERROR.");
				EndAction();
			    return;
			}

			if (guideComponent)
			{
				// Subscribing before SetActive means a finish raised while the object activates
				// still reaches the handler.
				guideComponent.OnFinish += HandleOnGuideFinish;
			    guideComponent.gameObject.SetActive(true);
			}
		}

		private void HandleOnGuideFinish()
		{
			EndAction();
		}
	}
}
