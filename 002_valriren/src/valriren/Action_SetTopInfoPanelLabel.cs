/*
 * Writes a blackboard string into the battle UI's top info label when that UI instance exists, and
 * succeeds either way.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Actions;
using NodeCanvas.Variables;
namespace valriren
{

	[Name("Set TopInfoPanel Label")]
	[Category("#Siege.Action")]
	public class Action_SetTopInfoPanelLabel : ActionTask {
		public BBString str = new BBString();
		
		protected override string info	{
			get{
				return "Set TopInfoPanel Label:\n" + str.value;
			}
		}
		
		protected override void OnExecute()	{
			if (UI_Singleton<UI_Battle>.Instance) {
				UI_Singleton<UI_Battle>.Instance.SetTopInfo(str.value);
			}
			EndAction(true);
		}
	}
}
