/*
 * Condition task that succeeds after a chosen unit event fires, either on the agent's own unit or
 * anywhere through the global feed. In global mode it can also filter by unit id. The handler sets
 * a flag and, inside a behaviour tree, ticks the tree at once.
 */
using NodeCanvas;
using valriren;
using UnityEngine;

namespace NodeCanvas.Conditions
{
	[Category("#Siege.Unit")]
	[Name("Check Unit Event")]
	public class CheckUnitEvent:valriren.UnitConditionTask
{
	public enum EventType
	{
		Global,
		AgentUnit
	}
	public EventType eventType = EventType.AgentUnit;
	public UnitEvent eventCheck = UnitEvent.UnitDead;
	public bool checkUnitID = false;
	public UnitIDEnum unitID;
	/// <summary>
	/// When true, the condition stays true after the first event. When false, each event yields one
	/// true check and is then consumed.
	/// </summary>
	public bool staySuccessWhenTriggered = false;
	protected bool isTriggered = false;

	protected override string info
	{
		get { return "Check  " + eventCheck.ToString(); }
	}

	protected override bool OnCheck()
	{
		if(staySuccessWhenTriggered && isTriggered)
			return true;
		if (isTriggered)
		{
			isTriggered = false;
			return true;
		}
		return false;
	}

	protected override string OnInit()
	{
		base.OnInit();
		if(eventType == EventType.Global)
			UnitManager.OnUnitEventCallback += OnUnitEvent;
		else if(eventType == EventType.AgentUnit && agentUnit)
			agentUnit.UnitEventCallback += OnUnitEvent;
		return null;
	}

	protected void OnDisable()
	{
		isTriggered = false;
		if(eventType == EventType.Global)
			UnitManager.OnUnitEventCallback -= OnUnitEvent;
		else if(eventType == EventType.AgentUnit && agentUnit)
			agentUnit.UnitEventCallback -= OnUnitEvent;
	}
	
	void OnUnitEvent(UnitEventInfo info)
	{
		if (info.sender == null)
			return;
		if (info.unitEvent != eventCheck) return;
		if (eventType == EventType.Global)
		{
			if(!checkUnitID || info.sender.unitID == unitID)
				CheckOk();
		}
		else
		{
			// Agent mode applies no unit id filter.
			CheckOk();
		}
	}
	
	void CheckOk()
	{
		isTriggered = true;
		// The immediate tick, using the tree's own agent and blackboard, evaluates the tree while
		// isTriggered is still set.
		if (this.ownerSystem is NodeCanvas.BehaviourTrees.BehaviourTree)
		{
			var treeOwner = this.ownerSystem as NodeCanvas.BehaviourTrees.BehaviourTree;
			treeOwner.Tick(treeOwner.agent, treeOwner.blackboard);
		}
	}
}
}
