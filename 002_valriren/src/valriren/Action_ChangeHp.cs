/*
 * Changes the HP of the agent or of blackboard targets: the single target object plus every object
 * in targetList. finalValue builds a signed amount from valueSource, with a positive sign for
 * Increase and a negative sign otherwise. ApplyHpChange resolves each object's unit and scales
 * custom percentage values by that unit's fullHp. A decrease goes through GetHit as a hit when
 * sendOnHitEvent is set and an agent unit exists; every other case calls HpChange with the signed
 * value. The action always ends with success.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[Name("Change Hp")]
	[Category("#Siege.Skill")]
	public class Action_ChangeHp : UnitActionTask
	{
		[HideInInspector]
		public ValueSource valueSource;
		[HideInInspector]
		public HpType valueType;
		[HideInInspector]
		public ChangeType changeType;

		[HideInInspector]
		public ActionTargetType targetType = ActionTargetType.Custom;
		
		/// <summary>
		/// Scales only the UnitAttackDamage and SkillDamage sources, not custom values.
		/// </summary>
		[HideInInspector]
		public float factor = 1;
		
		[HideInInspector]
		public float changeValue = 20;

		[HideInInspector]
		public BBGameObject target = new BBGameObject();
		
		[HideInInspector]
		public BBGameObjectList targetList = new BBGameObjectList();

		public bool sendOnHitEvent = true;
		
		protected HitInfo hitinfo = new HitInfo();
		
		protected override string info
		{
			get
			{
				string valueInfo = string.Format("{0} = {1}", changeType,
				                                 valueSource == ValueSource.Custom
				                                 ? changeValue + (valueType == HpType.Percent ? "%" : string.Empty)
				                                 : valueSource + "");
				if(target != null || targetList != null)
				{
					return string.Format("Change Hp\n{0}\n[{1}][{2}]", 
					                     valueInfo, target.dataName, targetList.dataName);
				}
				return "<color=#ff0000ff>Target Not Set</color>";
			}
		}
		
		protected override void OnExecute()
		{
			// When Me is chosen but there is no agent, the custom targets are used instead. An
			// object present both as target and in the list is changed twice.
			if(targetType == ActionTargetType.Me && agent != null)
			{
				ApplyHpChange(agent.gameObject);
			}
			else
			{
				if(target != null && target.value != null)
				{
					ApplyHpChange(target.value);
				}
				if(targetList != null && targetList.value != null)
				{
					foreach(var go in targetList.value)
					{
						ApplyHpChange(go);
					}
				}
			}
			EndAction(true);
		}

		private float finalValue
		{
			get
			{
				float dir = changeType == ChangeType.Increase ? 1f : -1f;
				switch(valueSource)
				{
				case valriren.ValueSource.Custom:
					return changeValue * dir;
				case valriren.ValueSource.UnitAttackDamage:
					if(agentUnit && agentUnit.battle)
						return dir * agentUnit.battle.finalDamage * factor;
					break;
				case valriren.ValueSource.SkillDamage:
					if(agentUnit)
						return dir*agentUnit.GetSkillDamage(this.targetList.value) * factor;
					break;
				}
				// An attack or skill source without a unit or battle gives 0.
				return 0f;
			}
		}

		private void ApplyHpChange(GameObject go)
		{
			if(go == null)
			{
				return;
			}
			BaseUnit unit = UnitManager.GetUnit(go);
			if(unit && unit.battle)
			{
				float value = finalValue;
				if(valueSource == ValueSource.Custom && valueType == HpType.Percent)
				{
					// For example, changeValue 20 with Percent and Decrease on a unit with fullHp
					// 500 gives -20 × 0.01 × 500 = -100.
					value = finalValue*0.01f*unit.battle.fullHp;
				}
				if(sendOnHitEvent && agentUnit && changeType != ChangeType.Increase)
				{
					hitinfo.Reset();
					hitinfo.from = agentUnit.battle;
					hitinfo.to = unit.battle;
					// Only a decrease is sent as a hit; GetHit receives the magnitude.
					hitinfo.hitValue = Mathf.Abs(value);
					unit.battle.GetHit(hitinfo);
				}
				else
				{
					// Increases land here with a positive value. The player is looked up from the
					// agent's tag and is null when there is no agent.
					unit.battle.HpChange(value, agent != null ? PlayerManager.GetPlayer(agent.tag) : null);
				}
			}
		}
	}
}
