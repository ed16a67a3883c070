/*
 * Base command for one guide step. Constructing it with an id marks that guide running in
 * GuideController, and OnGuideEnd later applies the guide's configured data. A cancelled command
 * only marks its saveOnCancel ids done. A normal end marks its save ids done, activates the next
 * guide and reports the end to the controller.
 */
using System;
using UnityEngine;

namespace valriren.Guide
{
	public class UIGuideCommand
	{
		protected GuideIDEnum mGuideId;
		public Action OnGuideCancel;

		protected bool bCanceld;

		public UIGuideCommand ()
		{
			// An empty handler lets OnGuideCancel be invoked without a null check.
			OnGuideCancel = ()=> {}; 
		}


		public UIGuideCommand (GuideIDEnum id)
		{
			OnGuideCancel = ()=> {}; 
			mGuideId = id;
			GuideController.Running(id);
		}

		public GuideIDEnum guideId
		{ get { return mGuideId; } }

		public virtual void OnGuideEnd()
		{
			if (GuideController.Instance == null)
			{
				return;
			}
			var data = GuideData.Get(mGuideId);
			if (data != null)
			{
				if (bCanceld)
				{
					if (data.saveOnCancel != null && data.saveOnCancel.Length > 0)
					{
						for (int i = 0, imax = data.saveOnCancel.Length; i < imax; ++i)
						{
							// Zero entries are skipped, so zero can pad the id arrays without
							// marking anything done.
							if (0 != data.saveOnCancel[i]) GuideController.Done(data.saveOnCancel[i]);
						}
						GuideController.Instance.Save();
					}
				}
				else
				{
					if (data.save != null && data.save.Length > 0)
					{
						for (int i = 0, imax = data.save.Length; i < imax; ++i)
						{
							if (0 != data.save[i]) GuideController.Done(data.save[i]);
						}
						GuideController.Instance.Save();
					} 

					if (data.next != GuideIDEnum.None)
					{
						GuideController.Active(data.next);
					}

					GuideController.Instance.OnEnd(mGuideId);
				}
			}

			// This runs for cancelled and completed ends alike, and even when the guide has no
			// data, but not when the controller instance is missing.
			if (guideId == GuideIDEnum.FirstRefill)
			{
				BehaviourTreeOwnerUtil.AllAIActive(true);
			}
		}
	}
}
