/*
 * Removes the agent in one frame: a unit in battle goes through its Die call; otherwise an
 * attached EffectBase destroys itself, or the object goes through the pool helper. The action
 * reports success on every path, even when there is no agent.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using valriren;

[Category("#Siege.Level/GameObject")]
[Name("Destroy Self")]
public class Action_Destroy : UnitActionTask
{
	protected override string info
	{
		get { return "Destroy self"; }
	}

	protected override void OnExecute()
	{
		if (agentUnit && agentUnit.battle)
		{
			agentUnit.Die();
		}
		else if (agent)
		{
			EffectBase effectBase = agent.GetComponent<EffectBase>();
			if (effectBase)
			{
				effectBase.DestroyEffect();
			}
			else
			{
				PoolUtil.DestroyWithPool(agent.gameObject);
			}
		}

		EndAction(true);
	}
}
