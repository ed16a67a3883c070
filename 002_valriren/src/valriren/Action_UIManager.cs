/*
 * Shows or hides a UI through UIManager and succeeds in the same execute.
 */
using UnityEngine;
using NodeCanvas;

namespace valriren
{
	[Name("UIManager")]
	[Category("#Siege.Action")]
	public class Action_UIManager:ActionTask
	{
		public enum UIOperate
		{
			Show,
			Hide
		}

		public SiegeUI		uiType;
		public UIOperate	op;
		protected override string info
		{
			get 
			{
				return "UIManager:" + op.ToString() + " " + uiType.ToString();
			}
		}
		protected override void OnExecute()
		{
			switch(op)
			{
				case UIOperate.Hide:
					// The UI is passed as the SiegeUI member's name, so renaming a member changes
					// the string that is sent.
					UIManager.HideUI(uiType.ToString());
					break;
				case UIOperate.Show:
					UIManager.ShowUI(uiType.ToString());
					break;
			}
			EndAction(true);
		}
	}
}
