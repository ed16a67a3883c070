/*
 * Base for commander actions. OnInit finds the AICommander on the agent and clears isExecuted;
 * subclasses check canExecute and then call base.OnExecute, which sets isExecuted. The sealed info
 * label combines commandName, the gate settings and commandInfo.
 */
using NodeCanvas;
using UnityEngine;

namespace valriren {

    [Name("")]
	[Category("")]
	public abstract class CommanderActionTask: ActionTask {
		public float executeTime = 0;
	    public bool executeOnce  = false;

	    protected AICommander aiCommander;
	    protected bool isExecuted = false;

	    protected bool canExecute
	    {
	        get
	        {
				// Blocked before executeTime, and after the first run when executeOnce is set;
				// with executeTime 30, nothing runs in the first 30 seconds.
				if (PvpTime.timeSinceLevelLoad < executeTime || (executeOnce && isExecuted))
	                return false;

	            return true;
	        }
	    }

	    protected sealed override string info
	    {
	        get
	        {
	            string timeOnceStr = string.Format("{0}{1}",
	                executeTime > 0 ? "Time = " + UtilConvert.ToTimeString(executeTime) : string.Empty,
	                executeOnce ? "\nRunOnce" : string.Empty);

	            return string.Format("Commander: {0}\n{1}\n\n{2}", commandName, timeOnceStr, commandInfo);
	        }
	    }
	    
	    protected virtual string commandName
	    {
	        get { return "Command Name"; }
	    }

	    protected virtual string commandInfo
	    {
	        get { return "Command Info"; }
	    }

	    protected override string OnInit()
	    {
	        if(agent != null)
	            aiCommander = agent.GetComponent<AICommander>();
	        isExecuted = false;
	        return base.OnInit();
	    }
	    protected override void OnExecute()
	    {
	        isExecuted = true;
	    }

	}
}
