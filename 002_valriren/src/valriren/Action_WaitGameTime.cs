/*
 * Commander action that keeps running until level time passes gameTime, checking once on execute
 * and then on every update. Its label shows the target time and the current time.
 */
using UnityEngine;
using NodeCanvas;

namespace valriren {

    [Name("Wait GameTime")]
	[Category("#Siege.Commander")]
	public class Action_WaitGameTime: CommanderActionTask {
	    public float gameTime;

	    protected override string commandName
	    {
	        get { return "WaitGameTime"; }
	    }

	    protected override string commandInfo
	    {
	        get { 
				return string.Format("{0}\n{1}", UtilConvert.ToTimeString(gameTime), UtilConvert.ToTimeString(PvpTime.timeSinceLevelLoad));
	        }
	    }
	    
	    protected bool CheckTime()
	    {
	        // The test is strictly greater: with gameTime 60, the action ends on the first check
	        // after 60 seconds, not at exactly 60.
	        if ( PvpTime.timeSinceLevelLoad >  gameTime)
	        {
	            return true;
	        }
	        return false;
	    }

	    protected override void OnExecute()
	    {
	        if (CheckTime())
	        {
	            EndAction();
	        }
	    }

	    // Called once per frame while the action is active.
	protected override void OnUpdate() {
	
	        if (CheckTime())
	        {
				EndAction();
	        }
	}
}
}// namespace valriren 
