/*
 * Spawns one chain effect from the agent's unit to each live, active target in targetList. The
 * action fails when the unit is missing, inactive or dead, when there is no prefab, or when the
 * list is empty. A positive hitValue sets the heal amount on ChainHeal instances and the damage on
 * ChainLightning instances.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

[Category("#Siege.Skill")]
[Name("Create Jump Chain")]
public class Action_CreateJumpChain : NodeCanvas.ActionTask {
	
	public valriren.JumpChainLine jumpChainPrefab;
	
	public BBGameObjectList			targetList = new BBGameObjectList();
	public string 					attachPoint = string.Empty;
	public BBFloat 					hitValue = new BBFloat();
	
	protected valriren.BaseUnit unit = null;
	
	protected override string info{
		get{
			return string.Format("Create Jump Chain[${0}]", targetList.dataName);
		}
	}
	
	protected override string OnInit(){
		unit = agent == null ? null : valriren.UnitManager.GetUnit(agent.gameObject);
		return null;
	}
	
	protected override void OnExecute(){
		// && binds tighter than ||, so the last test fails only when a battle component exists and
		// reports death.
		if(unit == null || !unit.gameObject.activeInHierarchy
		    	|| jumpChainPrefab == null
		    	|| targetList.value == null
		   		|| targetList.value.Count == 0
		   		|| unit.battle != null && unit.battle.isDead)
		{
			EndAction(false);
			return;
		}
		for(int i = 0; i < targetList.value.Count; i++)
		{
			valriren.BaseUnit targetUnit = valriren.UnitManager.GetUnit(targetList.value[i]);
			// Missing, inactive and dead targets are skipped silently and do not fail the action.
			if(targetUnit == null || !targetUnit.gameObject.activeInHierarchy)
			{
				continue;
			}
			if(targetUnit.battle != null && targetUnit.battle.isDead)
			{
				continue;
			}
			// Each target gets a fresh instance rather than one from a pool.
			var jumpChain = Instantiate(jumpChainPrefab) as valriren.JumpChainLine;
			// A value of zero or less keeps the numbers set on the prefab.
			if(hitValue.value > 0)
			{
				valriren.ChainHeal hollyLight = jumpChain as valriren.ChainHeal;
				if(hollyLight)
					hollyLight.healValue = hitValue.value;
				valriren.ChainLightning lightning = jumpChain as valriren.ChainLightning;
				if(lightning)
					lightning.damage = hitValue.value;
			}
			jumpChain.Init(unit, targetUnit, attachPoint);
			jumpChain.gameObject.SetActive(true);
		}
		
		EndAction(true);
	}
}
