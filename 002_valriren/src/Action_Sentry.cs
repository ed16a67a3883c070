/*
 * Switches a unit into one of two sentry modes and finishes at once. OnInit keeps the agent's unit
 * only if it is a Unit_Agitator. Static calls SetStaticAlarm and AtSpawn sets m_atSpawn. Without
 * such a unit nothing changes, but the action still succeeds.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Actions;
using NodeCanvas.Variables;

using valriren;
[Name("Sentry")]
[Category("#Siege.Unit")]
public class Action_Sentry : ActionTask {

  public enum SectryActionType{
		Static,
		AtSpawn,
	}
	protected valriren.Unit_Agitator unit;
	public SectryActionType m_actionType;
	
	protected override string info	{
		get{
			return string.Format("Sentry action");
		}
	}
	
	protected override string OnInit()	{
		if (unit==null && agent!=null && agent.gameObject!=null) {
			valriren.BaseUnit u = valriren.UnitManager.GetUnit(agent.gameObject);
			if (u is valriren.Unit_Agitator) 	{
				unit = u as valriren.Unit_Agitator;
			}
		}
		return null;
	}
	
	protected override void OnExecute() {
		if( unit!=null ){
			switch( m_actionType ){
			case SectryActionType.Static:
				unit.SetStaticAlarm();
				break;
			case SectryActionType.AtSpawn:
				unit.m_atSpawn = true;
				break;
			}

		}
		EndAction(true);
	}
}
