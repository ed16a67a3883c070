/*
 * Waits until a custom event arrives while the task is running whose string equals waitEvent's
 * member name, then succeeds.
 */
using UnityEngine;
using NodeCanvas;
namespace valriren
{
	[EventListener("OnCustomEvent")]
	[Category("#Siege.Action")]
	[Name("Wait For Event")]
	public class Action_WaitForEvent:ActionTask
	{
		public UnitEvent waitEvent;

		private void OnCustomEvent (string e)
		{
			if(isRunning && e == waitEvent.ToString())
				EndAction(true);
		}
	}
}
