/*
 * Polls Unity input on each update and succeeds on the first frame the chosen key matches the
 * press type: pressed this frame, released this frame, or held down.
 */
using UnityEngine;
using NodeCanvas;
using System;

namespace valriren
{
	[Name("Wait For Input")]
	[Category("#Siege.Action")]
	public class Action_WaitForInput : ActionTask
	{
		public enum PressTypes
		{
			KeyDown,
			KeyUp,
			KeyPressed
		}
		/// <summary>
		/// In Unity, Mouse0 is the left mouse button, so by default a click ends the wait.
		/// </summary>
		public KeyCode Key = KeyCode.Mouse0;
		public PressTypes PressType;
		
		protected override string info {
			get
			{ return "Wait For Input = " + Key; }
		}
		
		protected override void OnUpdate () {
			bool pressed = false;
			switch (PressType)
			{
				case PressTypes.KeyDown:
					pressed = Input.GetKeyDown(Key);
					break;
				case PressTypes.KeyUp:
					pressed = Input.GetKeyUp(Key);
					break;
				case PressTypes.KeyPressed:
					pressed = Input.GetKey(Key);
					break;
			}
			if (pressed) {
				EndAction(true);
			}
		}
		
	}
}
