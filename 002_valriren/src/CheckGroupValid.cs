using NodeCanvas;
using UnityEngine;
using valriren;

[Name("Check Group Valid")]
[Category("#Siege.Group")]
public class CheckGroupValid: AIGroupConditionTask {
	 protected override string info
    {
        get { return "CheckGroupValid"; }
     
    }


	//Called once per frame while the condition is active.
	//Return whether the condition is success or failure.
    protected override bool OnCheck()
    {
        // Always false, so this condition never lets its branch run.
        bool ret = false;

        return ret;
    }
}
