/*
 * Commander action that adds or removes each listed game object as an attack target of the agent's
 * AICommander. OnExecute first checks the base class gate on time and run-once; when blocked, it
 * ends with whether the task has already run. Otherwise it marks the task executed, maps each
 * object to its unit as a Building, passes that to SetAttackTarget or RemoveAttackTarget, and ends
 * the action.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;
using valriren;
using System.Collections.Generic;

namespace valriren {

    [Name("AddAttackTarget")]
	[Category("#Siege.Commander")]
	public class Action_Commander_SetAttackTarget: CommanderActionTask {
	    public enum OperationType
	    {
	        Add = 0,
	        Remove = 1,
	    }
		     
	    public OperationType action = OperationType.Add;
	    public BBGameObjectList targets = new BBGameObjectList();


	    protected override string commandName
	    {
	        get { return "AttackTarget"; }
	    }

	    protected override string commandInfo
	    {
	        get
	        {
	            return string.Format("{0}\n{1} ",
	                action == OperationType.Add ? "Add" : "Remove", targetString);
	        }
	    }

	    protected string targetString
	    {
	        get
	        {
	            // A missing or empty list gives an empty label; null entries are skipped and each
	            // name sits on its own line.
	            if (targets == null || targets.value == null || targets.value.Count == 0)
	                return string.Empty;

	            string ret = string.Empty;
	            foreach (var go in targets.value)
	            {
	                if (go == null)
	                    continue;

	                ret += go.name + "\n";
	            }
	            return ret;

	        }
	    }

	    // Use for initialization. This is called only once in the lifetime of the task.
	    // Return null if init was successful. Return an error string otherwise
	    protected override string OnInit()
	    {
	        return base.OnInit();
	    }

	    protected override void OnExecute()
	    {
	        if (canExecute == false)
	        {
	            EndAction(isExecuted);
	            return;
	        }

	        base.OnExecute();
	        if (aiCommander != null && targets.value != null)
	        {
	            foreach (var go in targets.value)
	            {
	                // Any unit that is not a Building reaches the commander as null.
	                Building b = UnitManager.GetUnit(go) as Building;
	                if (action == OperationType.Add)
	                    aiCommander.SetAttackTarget(b);
	                else if (action == OperationType.Remove)
	                    aiCommander.RemoveAttackTarget(b);
	            }
	        }
	        EndAction();
	    }
	}
}// namespace valriren 
