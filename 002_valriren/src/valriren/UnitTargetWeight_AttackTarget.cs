/*
 * Scores candidate units so an agent can pick a target. Subclasses define GetUnitWeight, and the
 * base class picks the highest score and draws debug gizmos. The attack scorer favours nearby
 * valid enemies of type Unit and adds a bonus for the one that last hit the agent. The heal scorer
 * favours nearby friendly Units with lower health. Invalid candidates score minWeight, which can
 * never win a selection.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren;

namespace valriren
{
	public abstract class UnitTargetWeight
	{
		public const float	minWeight = -1000;
		public const float	maxWeight = 1000;

		public BaseUnit		agent;
		public abstract float GetUnitWeight(BaseUnit u);


		// Get highest wight unit for a list of units
		public virtual float GetHighestWeightUnit(List<BaseUnit> units, ref BaseUnit result)
		{
			// Because of the strict greater-than, a unit scoring exactly minWeight is never chosen
			// and ties go to the earlier unit. With no valid unit, result stays null and minWeight
			// is returned.
			result = null;
			int cnt = units != null ? units.Count : 0;
			if (units == null || agent == null || cnt == 0) {
				return minWeight;
			}

			float weight = minWeight;
			for (int i = 0; i < cnt; i++) {
				var u = units[i];
				float wt = GetUnitWeight(u);
				if (wt > weight) {
					weight = wt;
					result = u;
				}
			}
			return weight;
		}

		// These two parameters are for draw gizmos
		protected virtual float minWeightDraw { get { return minWeight; } }
		protected virtual float maxWeightDraw { get { return maxWeight; } }

		// Draw gizmos for debug
		public virtual void DrawUnitWeightGizmos(List<BaseUnit> unitsInSight)
		{
			if (agent == null || unitsInSight == null || unitsInSight.Count == 0) {
				return;
			}

			float weight = minWeight;
			BaseUnit target = null;
			foreach (var u in unitsInSight) {
				if (u == null) {
					continue;
				}
				if (agent == u) {
					continue;
				}

				float wt = GetUnitWeight(u);
				// Maps the weight into the subclass's draw range. Color.Lerp clamps t to 0..1, so
				// weights outside the range show as pure green or pure red.
				float lerp = (wt - minWeightDraw) / (maxWeightDraw - minWeightDraw);
				Color color = Color.Lerp(Color.green, Color.red, lerp);
				Gizmos.color = color;
				Gizmos.DrawCube(u.transform.position, new Vector3(30, 30, 30));

				if (wt > weight) {
					target = u;
					weight = wt;
				}
			}

			if (target) {
				Gizmos.color = Color.red;
				Gizmos.DrawLine(agent.transform.position, target.transform.position);
			}
		}
	}


	public class UnitTargetWeight_AttackTarget : UnitTargetWeight
	{
		public float 		weight_unitType = 10;
		public float		weight_sqrDistance = -1;
		public float	    weight_isAttackingMe = 2;

		float  minWeightDraw_Attack = -100;
		float  maxWeightDraw_Attack = 15;

		protected override float minWeightDraw { get { return minWeightDraw_Attack; } }
		protected override float maxWeightDraw { get { return maxWeightDraw_Attack; } }

		public override float GetUnitWeight(BaseUnit u)
		{
			var battle = agent != null ? agent.battle : null;
			if (agent == null || u == null || battle == null || u.battle == null || !battle.IsValidEnemy(u)) {
				return minWeight;
			}

			float weight = 0;

			// Unit type
			weight += weight_unitType * (u is Unit ? 1 : 0);

			// Distance
			Vector3 dir = agent.unitTransform.position - u.unitTransform.position;
			// Squared XY distance scaled so 100 world units count as 1; z is ignored. Example: at
			// distance 300 the value is 9. With attackRange 200 and sightRange 400 the clamp is
			// [1, 36], so 9 stays. A Unit then scores 10 - 9 = 1, or 3 if it last hit the agent.
			float sqrDistance = (dir.x * dir.x + dir.y * dir.y) * 0.0001f;
			float minSqrDistance = battle.attackRange * 0.01f * 0.5f;
			float maxSqrDistance = battle.sightRange * 0.01f * 1.5f;
			sqrDistance = Mathf.Clamp(sqrDistance, minSqrDistance * minSqrDistance, maxSqrDistance * maxSqrDistance);
			weight += sqrDistance * weight_sqrDistance;

			bool isAttackingMe = false;
			isAttackingMe = (battle.enemyHitMe == u);
			weight += weight_isAttackingMe * (isAttackingMe ? 1 : 0);

			return weight;
		}
	}

	public class UnitTargetWeight_HealTarget : UnitTargetWeight
	{
		public float weight_hpPercent = -20;
		public float weight_sqrDistance = -1;

		float minWeightDraw_Heal = -20;
		/// <summary>
		/// Left at 0, so heal gizmo colours span -20 to 0.
		/// </summary>
		float maxWeightDraw_Heal;

		protected override float minWeightDraw { get { return minWeightDraw_Heal; } }
		protected override float maxWeightDraw { get { return maxWeightDraw_Heal; } }

		public override float GetUnitWeight(BaseUnit u)
		{
			var battle = agent != null ? agent.battle : null;
			var healer = agent != null ? agent.healer : null;
			if (agent == null || u == null || u == agent || battle == null || u.battle == null || u.battle.hpPercent >= 1
				    || !battle.IsValidFriend(u) || (u is Unit) == false)
			{
				return minWeight;
			}

			float weight = 0;

			// Distance
			Vector3 dir = agent.unitTransform.position - u.unitTransform.position;
			float sqrDistance = (dir.x * dir.x + dir.y * dir.y) * 0.0001f;
			// Same clamp as the attack scorer, with the heal range in place of the attack range.
			float minSqrDistance = healer.healRange * 0.01f * 0.5f;
			float maxSqrDistance = battle.sightRange * 0.01f * 1.5f;
			sqrDistance = Mathf.Clamp(sqrDistance, minSqrDistance * minSqrDistance, maxSqrDistance * maxSqrDistance);
			weight += sqrDistance * weight_sqrDistance;

			float hpPercentUnit = u.battle.hpPercent;
			// Lower health scores higher: hpPercent 0.25 adds -5, while 0.9 adds -18.
			weight += weight_hpPercent * hpPercentUnit;

			return weight;
		}
	}
}
