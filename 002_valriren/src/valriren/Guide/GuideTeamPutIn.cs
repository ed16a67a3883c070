/*
 * Guide step for putting a unit in: it takes the first active unit button, clears its selection
 * and subscribes to it. When the player selects that button, UIGuide is loaded and shows this
 * step. The next guided tap is passed to the skill tap callback as a map X position, and then the
 * guide stops.
 */
using UnityEngine;

namespace valriren.Guide
{
	[AddComponentMenu("Siege/Guide/TeamPutIn")]
	public class  GuideTeamPutIn : GuideBase
	{
		UI_UnitBtn mUnitButton;

		public override GuideName guideName
		{
			get
			{
				return GuideName.TeamPutIn;
			}
		}

		public override GuideDialog dialog {
			get {
				return GuideDialog.Right;
			}
		}

		void Start ()
		{
			OnStart ();
		}

		protected override void OnStart ()
		{
			base.OnStart ();

			var arrBtn = UI_Singleton<UI_Battle>.Instance.UnitButtons;

			for (int i = 0, size = arrBtn.Length; i < size; ++i) {
				if (arrBtn [i].isActiveAndEnabled) {
					mUnitButton = arrBtn [i];

					break;
				}
			}
					
			// With no active button, the guide stops at once.
			if (mUnitButton) {
				mUnitButton.CancelSelected ();					

				GuideController.Active (GuideIDEnum.FirstPutin);

				mUnitButton.OnButtonSelected += HandleOnUnitButtonClick;

				GuideController.Instance.CheckGuide (GuideIDEnum.FirstPutin, mUnitButton);
			} else {
				StopGuide ();
			}
		}

		void HandleOnUnitButtonClick (UI_UnitBtn btn)
		{
			if (mUnitButton) {
				mUnitButton.OnButtonSelected -= HandleOnUnitButtonClick;
			}

			UIGuide.Load (UICamera.mainCamera.gameObject);
			UIGuide.Instance.StartGuide (this);
		}

		public override void OnExecute ()
		{
			UI_TouchOnSkill.OnSimpleTapCallback.Invoke (Util2D.touchPositionOnMapX (Input.mousePosition));

			StopGuide ();
		}
	}
}
