using NodeCanvas;
using UnityEngine;
using valriren;

[Name("Check Team Valid")]
[Category("#Siege.Team")]
public class CheckTeamValid : AITeamConditionTask
{


    protected override string info
    {
        get { return string.Format("CheckTeamComValid"); }

    }


    //Called once per frame while the condition is active.
    //Return whether the condition is success or failure.
    protected override bool OnCheck()
    {
		// A missing team counts as invalid; otherwise the team's own CheckValid decides.
		bool ret = false;
	    if (m_team != null)
	    {
			ret = m_team.CheckValid();
	    }
        return ret;
    }
}
