/*
 * Drives a commander's units to destroy a list of enemy targets one after another. On execute,
 * InitTarget builds the target list: either every unit with the configured ID, sorted nearest
 * first from the agent, or the single chosen unit. LoadUnits then restores the command group from
 * the blackboard list. SendCommand orders every group unit to move-attack the current target, and
 * OnUpdate advances the index and re-sends whenever the current target counts as destroyed.
 * OnUnitEvent keeps the group in step with units that are created, die or change owner, and OnStop
 * unsubscribes and saves the group back to the blackboard list.
 */
using NodeCanvas;
using NodeCanvas.Variables;
using UnityEngine;
using valriren;
using System;
using System.Collections.Generic;

[Name("Kill Enemey")]
[Category("#Siege.Commander")]
public class Action_Commander_Destroy : ActionTask {
    public enum TargetType {
        UnitID = 0,
        SpecificUnit = 1,
    }

    /// <summary>
    /// Chooses whether targets come from targetID or from targetUnit; both InitTarget and info
    /// switch on it.
    /// </summary>
    public TargetType targetType = TargetType.UnitID;

    [HideInInspector]
    public BaseUnit targetUnit;
	[HideInInspector]
	public UnitIDEnum targetID;


    /// <summary>
    /// Resolved from commanderTag in OnExecute; IsTargetDestroy treats units owned by a friend of
    /// this player as already destroyed.
    /// </summary>
    protected Player player;
    /// <summary>
    /// Index into targets of the unit being attacked; any value past the end means all targets are
    /// done.
    /// </summary>
    protected int targetIndex = 0;
    protected List<BaseUnit> targets = new List<BaseUnit>();
    /// <summary>
    /// Units that receive move-attack commands; LoadUnits and OnUnitEvent fill it, and SaveUnits
    /// writes it back.
    /// </summary>
    protected List<BaseUnit> commandGroupUnits = new List<BaseUnit>();
    /// <summary>
    /// Camp name as a string, compared against each unit's Tag to decide which units belong to this
    /// commander.
    /// </summary>
    protected string commanderTag = string.Empty;

    public SiegeCamp commanderCamp = SiegeCamp.PlayerAI;

    /// <summary>
    /// Blackboard-backed list of game objects that carries the command group between runs:
    /// SaveUnits writes it and LoadUnits reads it.
    /// </summary>
    private BBGameObjectList units = new BBGameObjectList();

    protected override string info
    {
        get
        {
            switch (targetType)
            {
                case TargetType.UnitID:
                    return string.Format("Commander\nDestroy[{0}]", targetID);
                case TargetType.SpecificUnit:
                    return string.Format("Commander\nDestroy[{0}]", targetUnit);

                default:
                    return string.Empty;

            }
        }
    }

    protected BaseUnit currentTarget
    {
        get
        {
            // Returns null once the index runs past the list, which IsTargetDestroy then reports
            // as destroyed.
            if (targetIndex >= 0 && targetIndex < targets.Count)
            {
                return targets[targetIndex];
            }
			return null;
        }
    }
    private void MoveNext()
    {
        targetIndex++;
    }
    private bool IsAllTargetDestroy
    {
        get { return targetIndex >= targets.Count; }
    }

    protected bool IsTargetDestroy(BaseUnit target)
    {
        // A target counts as destroyed when it is null, has no battle component, is inactive, is
        // dead, has no owner, or is owned by a friend of player, so a target that changes sides
        // also counts as done.
        if (target == null || target.battle == null || !target.gameObject.activeInHierarchy || target.battle.isDead || target.battle.playerOwner == null || target.battle.playerOwner.IsFriend(player))
            return true;

        return false;
    }

    protected override string OnInit()
    {
        return null;
    }

    protected override void OnExecute()
    {
        InitTarget();

        // With nothing to attack, such as an ID that matches no units or a null targetUnit, the
        // action succeeds at once without subscribing to unit events.
        if (IsAllTargetDestroy)
        {
            LoadUnits();
            EndAction(true);
            return;
        }

        player = PlayerManager.GetPlayer(commanderTag);
        UnitManager.OnUnitEventCallback += OnUnitEvent;

        // Runs after InitTarget has cleared commandGroupUnits, so the group comes only from the
        // saved list.
        LoadUnits();


        SendCommand();
    }

    protected override void OnUpdate()
    {
        if (IsAllTargetDestroy)
        {
            EndAction(true);
            return;
        }

        // Example: with three targets, once targets[0] dies the index moves to 1 and the group is
        // sent at targets[1]; when the index reaches 3, the next update ends the action.
        if (IsTargetDestroy(currentTarget))
        {
            MoveNext();
            SendCommand();
            return;
        }

    }


    protected void SendCommand()
    {
        // This check also guards the dereference of currentTarget in the loop below.
        if (IsTargetDestroy(currentTarget))
            return;

        for (int i = 0; i < commandGroupUnits.Count; ++i)
        {
            // The command carries the target's position at the moment of sending; it is not sent
            // again while the same target stays alive.
            commandGroupUnits[i].Command(new UnitCommand_MoveAttack(currentTarget.unitTransform.position));
        }

	}



    // Called when the task is disabled.
    protected override void OnStop() {
        UnitManager.OnUnitEventCallback -= OnUnitEvent;
        SaveUnits();
        targets.Clear();
        commandGroupUnits.Clear();
    }

    protected void OnUnitEvent(UnitEventInfo e)
    {
        BaseUnit unit = e.sender;
        // Units outside this commander's camp, or not of type Unit, are ignored, except that an
        // owner change drops them from the group so a unit that moved to another camp stops being
        // commanded.
        if (unit == null || unit.Tag != commanderTag || !(unit is Unit))
        {
            if (unit != null && e.unitEvent == UnitEvent.PlayerOwnerChange)
                commandGroupUnits.Remove(unit);
            return;
        }
        if(e.unitEvent == UnitEvent.UnitCreate || e.unitEvent == UnitEvent.PlayerOwnerChange)
        {
            // Newly created or newly owned units join the group and are sent straight at the
            // current target.
            commandGroupUnits.Add(e.sender);
			if (!IsTargetDestroy(currentTarget))
			{
				e.sender.Command(new UnitCommand_MoveAttack(currentTarget.unitTransform.position));
			}
        }

        else if(e.unitEvent == UnitEvent.UnitDead || e.unitEvent == UnitEvent.UnitDestroy)
        {
            commandGroupUnits.Remove(e.sender);
        }
    }

    private bool IsFriendUnit(BaseUnit u)
    {
        if (u == null || u.Tag == commanderTag)
            return true;
        return false;
    }

    /// <summary>
    /// Comparer for targets.Sort: units nearer the agent sort first, a null first argument sorts
    /// ahead, and all units compare equal when there is no agent.
    /// </summary>
    private int CompareDistance(BaseUnit u1, BaseUnit u2)
    {
        if (agent == null)
            return 0;

        if (u1 == null)
            return -1;

        if (u2 == null)
            return 1;

        float dist1 = Util2D.Distance2DLogic(agent.gameObject, u1.gameObject);
        float dist2 = Util2D.Distance2DLogic(agent.gameObject, u2.gameObject);

        if (dist1 < dist2)
            return -1;
        if (dist1 > dist2)
            return 1;
        return 0;
    }

	private void LoadUnits()
	{

		commandGroupUnits.Clear();

		if (units != null && units.value != null && units.value.Count > 0)
		{
			foreach (var u in units.value)
			{
				if (u == null)
					continue;

				// Each saved game object is mapped back to its unit through UnitManager.
				commandGroupUnits.Add(UnitManager.GetUnit(u));
			}
		}
	}

	private void SaveUnits()
	{
		if (units != null && units.value != null)
		{
			// Cleared first so that the stored list holds only the current group.
			units.value.Clear();


			foreach (var u in commandGroupUnits)
			{
				if (u == null)
					continue;

				units.value.Add(u.gameObject);
			}
		}
	}

    private void InitTarget()
    {
        targets.Clear();
        commandGroupUnits.Clear();
        targetIndex = 0;

        // Recomputed on each run, so the tag follows the current commanderCamp value.
        commanderTag = commanderCamp.ToString();

        switch(targetType)
        {
            case TargetType.UnitID:
                // Fills targets by ref with the units of this ID, then sorts them by distance so
                // the nearest is attacked first.
                UnitManager.GetUnitsByID(targetID.ToString(), ref targets);
                targets.Sort(CompareDistance);
                break;
            case TargetType.SpecificUnit:
                if(targetUnit != null)
                    targets.Add(targetUnit);
                break;
        }
    }

}
