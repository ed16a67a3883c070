/*
 * Applies the chosen operation (Off, On or Reset) to the referenced BaseTrigger and succeeds
 * immediately. With no trigger assigned it still succeeds, without doing anything. The info text
 * shows the trigger's name and the operation.
 */
using UnityEngine;
using NodeCanvas;
using System;

namespace valriren
{
	[Name("Trigger Operation")]
	[Category("#Siege.Action")]
	public class Action_TriggerOperation : ActionTask
	{
		public enum TriggerOperation
		{
			Reset,
			On,
			Off
		}
		public BaseTrigger trigger;
		public TriggerOperation operation;

		protected override string info
		{
			get
			{
				if (trigger != null)
				{
					return string.Format(" {0} : {1}", trigger.name, operation.ToString());
				}
				return "Trigger == null";
			}
		}

		protected override void OnExecute()
		{
			if (trigger == null)
			{
				EndAction(true);
				return;
			}

			// A value outside the three cases changes nothing, and the task still succeeds.
			switch (operation)
			{
				case TriggerOperation.Off:
					trigger.Off();
					break;
				case TriggerOperation.On:
					trigger.On();
					break;
				case TriggerOperation.Reset:
					trigger.Reset();
					break;
			}
			EndAction(true);

		}
	}
}
