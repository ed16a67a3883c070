/*
 * Condition whose check always returns true and whose info label shows True, so a branch can be
 * forced.
 */
using UnityEngine;
namespace NodeCanvas.Conditions{
	[Description("Simply use to debug return true or false by inverting the condition if needed")]
	[Category(" Utility")]
	public class DebugCondition : ConditionTask {

		protected override string info{
			get {return "True";}
		}

		protected override bool OnCheck(){
			return true;
		}
	}
}
