using NodeCanvas;
using UnityEngine;

namespace valriren {

    [Name("CommanderConditionTask")]
	[Category("#Siege.Condition")]
	public class CommanderConditionTask: ConditionTask {

	    protected override string info
		{
			get { return "CommanderConditionTask"; }
		}

	    //Called once.
	    protected override string OnInit() {
	        return base.OnInit();
	    }


		//Called once per frame while the condition is active.
		//Return whether the condition is success or failure.
		protected override bool OnCheck() {
			// Always true, so this node never blocks its branch.
			return true;
		}
	}
}// namespace valriren 
