using UnityEngine;
using NodeCanvas;
using valriren;

[Name("Check Team AI Switch")]
[Category("#Siege.Team")]
public class CheckTeamAISwitch: AITeamConditionTask {
    public bool TeamAISwitch = true;

    protected override string info {
        get {
            return "Check Team AI Switch";
        }
    }


    //Called once per frame while the condition is active.
    //Return whether the condition is success or failure.
    protected override bool OnCheck() {
        // Constant per node; the team state is not consulted.
        return TeamAISwitch;
    }
}
