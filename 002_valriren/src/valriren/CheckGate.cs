/*
 * Succeeds when the assigned gate's open state equals the expected IsOpen value, so it can test
 * for either open or closed. With no gate assigned it fails.
 */
using NodeCanvas;
using UnityEngine;
using valriren;

namespace valriren
{
	[Name("Check Gate")]
	[Category("#Siege.Level")]
	public class CheckGate : ConditionTask
	{

		public bool IsOpen = true;
		public LevelElement_Gate gate;

		override protected string info {
			get {
				return "Check Gate [" + (gate ? gate.name : "not set") + "] = " + (IsOpen ? "Open" : "Close");
			}
		}

		override protected bool OnCheck () {
			return gate != null && gate.IsOpen == this.IsOpen;
		}
	}
}
