/*
 * 触摸等待
 */
using UnityEngine;
using NodeCanvas;

namespace valriren
{
	[Name("Wait For Touch")]
	[Category("#Siege.Action")]
	public class Action_WaitForTouch : ActionTask
	{
		protected override string info 
		{
			get
			{
				return "Wait For " + touchType.ToString();
			}
		}

		/// <summary>
		/// The touch kind shown in the editor label, a single tap by default.
		/// </summary>
		public TouchType touchType = TouchType.SingleTap;
		public bool mSwallowTouch = true;
		
		protected override void OnExecute() 
		{

		}
		
		protected override void OnStop() 
		{

		}

		/// <summary>
		/// Ends the task with success; execute and stop do no work of their own.
		/// </summary>
		private void HandleOnTouch()
		{
			EndAction(true);
		}
	}
}
