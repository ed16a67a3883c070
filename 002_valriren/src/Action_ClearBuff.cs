/*
 * Removes one buff from a unit near the map touch position and records that unit on the
 * blackboard. The candidates are the units that UnitManager.GetFriendlyUnitsInCircle returns for
 * the local player's tag within detectRange. The first one that holds buffID loses that buff and
 * becomes the only entry in targetSave. The action ends with success whenever a local player
 * exists.
 */
using UnityEngine;
using System.Collections.Generic;
using NodeCanvas;
using NodeCanvas.Variables;

[Name("Clear Buff In Area")]
[Category("#Siege.Skill")]
public class Action_ClearBuff : NodeCanvas.ActionTask {

	public enum ClearMode
	{
		OneUnitNearTouchPosition = 0,
	}

	public BuffIdEnum buffID;
	public float 		detectRange = 80;
	
	public BBGameObjectList targetSave = new BBGameObjectList();
	protected List<valriren.BaseUnit> units = new List<valriren.BaseUnit>();
	
	protected override string info{
		get{
			return "Clear Buff In Area";
		}
	}
	
	
	protected override string OnInit(){
		return null;
	}
	
	protected override void OnExecute(){
		var player = valriren.PlayerManager.localPlayer;
		if(player == null)
		{
			EndAction(false);
			return;
		}
		// The list is filled through ref and reused between runs; OnStop empties it.
		valriren.UnitManager.GetFriendlyUnitsInCircle(valriren.Util2D.touchPositionOnMap, detectRange, player.playerTag.ToString(), ref units);
		if(units.Count > 0)
		{
			for(int i = 0; i < units.Count; i++)
			{
				valriren.Unit unit = units[i] as valriren.Unit;
				if(unit == null)
					continue;
				valriren.Buff buff = unit.GetBuff(buffID);
				// The loop stops at the first match, so at most one unit loses the buff per
				// execution.
				if(buff)
				{
					buff.RemoveBuff();
					targetSave.value.Clear();
					targetSave.value.Add(unit.gameObject);
					EndAction(true);
					return;
				}
			}
			// Units were found but none held the buff, so the saved target list is emptied.
			targetSave.value.Clear();
			EndAction(true);
		}
		else
		{
			EndAction(true);
			return;
		}
	}
	
	protected override void OnStop(){
		units.Clear();
		base.OnStop();
	}
}
