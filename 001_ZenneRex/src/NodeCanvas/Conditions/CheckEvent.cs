/*
 * Condition that stays false when polled and reports true through YieldReturn only when an
 * OnCustomEvent call carries a name equal to eventName's value.
 */
using NodeCanvas.Variables;
using UnityEngine;
namespace NodeCanvas.Conditions{
	[Description("Check if an event is received and return true for one frame")]
	[Category(" Utility")]
	[Task.EventListener(new string[] { "OnCustomEvent" })]
	public class CheckEvent : ConditionTask {

        [RequiredField]
		public BBString eventName;

		protected override string info{
			get {return "[" + eventName + "]";}
		}

		protected override bool OnCheck(){
			return false;
		}

		public void OnCustomEvent(string receivedEvent){
			// String == compares ordinally, so case and spacing must match exactly.
			if (receivedEvent == eventName.value)
				YieldReturn(true);
		}
	}
}
