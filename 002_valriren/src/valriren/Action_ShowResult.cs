/*
 * Ends a level by deactivating all behaviour tree owners, recording the level time in the summary
 * stats, and showing the summary UI.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Actions;
using NodeCanvas.Variables;
using valriren;

namespace valriren
{
[Name("ShowResult")]
[Category("#Siege.Level/UI")]
public class Action_ShowResult : ActionTask {
	
	private const string s_UISummary_Name = "UILevelSummary";
	private const string s_UISummary_Prefab_Path= "UI/UISummary";
	
	protected override string info{
		get{ return "ShowResult"; }
	}

    protected override void OnExecute()
    {
        UIDebug.Log("Action_ShowResult", "OnExecute");
        BehaviourTreeOwnerUtil.AllActive(false);
        // The cast truncates, so a levelTime of 125.9 is stored as 125.
        LevelManager.Instance.SummaryStat.GameTime = (int)GameMgr.levelTime;
        UI_CommSummary.Show();
        EndAction(true);
    }
}
}
