/*
 * Behaviour-tree action that removes the agent's unit through that unit's battle component. The
 * unit is looked up once at init. A run succeeds only when both the unit and its battle exist;
 * otherwise it fails without changing anything.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;
using NodeCanvas.BehaviourTrees;
using valriren;

[NodeCanvas.Category("#Siege.Unit")]
[NodeCanvas.Name("Destroy Unit OnDead ")]
public class Action_DestroyUnitOnDead : ActionTask {

	protected BaseUnit unit;

	protected override string info
	{
		get
		{
			return base.info;
		}
	}

	protected override string OnInit() {

		unit = agent != null ? UnitManager.GetUnit (agent.gameObject) : default(BaseUnit);

		return null;
	}

	protected override void OnExecute() {
		print ("Destroy= "+PvpTime.time);

		if (unit == null) {
			EndAction (false);
			return;
		}

		if (unit.battle != null) {
			unit.battle.DestroySelf ();
			EndAction (true);
			return;
		}

		EndAction (false);
	}

}
