/*
 * Condition task that succeeds when the agent unit's current command has the selected command
 * type. For MoveAttack and ForceMove, each check also copies the command's target position into
 * the moveToPos blackboard vector, where other tasks can read it.
 */
using NodeCanvas;
using valriren;
using UnityEngine;

[NodeCanvas.Category("#Siege.Unit")]
[NodeCanvas.Name("Check Unit Command")]
public class CheckUnitCommand : NodeCanvas.ConditionTask
{
	public UnitCommandType commandType;
	private Unit unit;
    public NodeCanvas.Variables.BBVector moveToPos = new NodeCanvas.Variables.BBVector();
    
    protected override string info
    {
        get
        {
            return string.Format("UnitCommand[{0}]", commandType);
        }
    }
	
	protected override string OnInit ()
	{
		if (agent) { 
			// The unit is resolved once at init. An agent not registered as a Unit leaves it null,
			// and every check returns false.
			unit = UnitManager.GetUnit(agent.gameObject) as Unit;
		}

		return null;
	}
	
	protected override bool OnCheck ()
	{
		if (unit != null && unit.currentCommand!=null)
		{
            if (commandType == UnitCommandType.MoveAttack)
            {
                // The cast gives null when the current command is a different class; moveToPos is
                // then left unchanged.
                UnitCommand_MoveAttack moveAttackCmd = unit.currentCommand as UnitCommand_MoveAttack;
                if (moveAttackCmd != null)
                {
                    // Writes the blackboard only when the position has changed.
                    if (moveToPos.value != moveAttackCmd.moveAttackPos)
                    {
                        moveToPos.value = moveAttackCmd.moveAttackPos;
                    }
                }
            }
            else if (commandType == UnitCommandType.ForceMove)
            {
                UnitCommand_ForceMove forceMoveCmd = unit.currentCommand as UnitCommand_ForceMove;
                if (forceMoveCmd != null)
                {
                    if (moveToPos.value != forceMoveCmd.forceMovePos)
                    {
                        moveToPos.value = forceMoveCmd.forceMovePos;
                    }
                }
            }

            return unit.currentCommand.commandType == this.commandType;
		}
		
		return false;
	}
}
