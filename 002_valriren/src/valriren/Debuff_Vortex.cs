/*
 * Stuns the owning unit. When the unit is farther than 120 units from the sender, it is also
 * tweened to a point 120 units from the sender along the line between them. Ground units are sent
 * to the nearest walkable position in their current pathfinding area, while flying units go
 * straight to the point. Nothing happens on arrival, and OnBuffRemove clears both the isStunned
 * flag and the isStunned state.
 */
using UnityEngine;

namespace valriren
{
	public class Debuff_Vortex : Buff
	{
		private float pullSpeed = 500f;

		private float tauntDistance = 120f;

		public override void OnBuffAdd()
		{
			base.OnBuffAdd();
			// The state is set before the distance check, so the unit is stunned even when no pull
			// happens.
			ownerUnit.SetState(UnitState.isStunned);
			if (sender != null && owner != null && Util2D.Distance2DLogic(owner, sender) > tauntDistance)
			{
				Vector3 normalized = (owner.transform.position - sender.transform.position).normalized;
				Vector3 targetPosition = sender.transform.position + normalized * tauntDistance;
				Pull(ownerUnit as Unit, targetPosition, pullSpeed);
			}
		}

		public override void OnBuffRemove()
		{
			if (UtilGO.isValid(ownerUnit))
			{
				ownerUnit.isStunned = false;
				if (ownerUnit is Unit)
				{
					ownerUnit.ClearState(UnitState.isStunned);
				}
			}
			base.OnBuffRemove();
		}

		protected void Pull(Unit unit, Vector3 targetPosition, float speed)
		{
			if (!(unit == null) && UtilGO.isValid(unit) && !(speed <= 0f))
			{
				unit.StopMove();
				unit.StopAttack();
				unit.StopMorph();
				unit.isStunned = true;
				if (!unit.isFlyUnit)
				{
					// The area ID is taken from the unit's current position, so the snapped target
					// is a walk position in that same area.
					uint areaID = AstarUtil.getAreaID(AstarUtil.GameToLogicPos(unit.transform.position));
					Vector3 nearestWalkPos = AstarUtil.getNearestWalkPos(AstarUtil.GameToLogicPos(targetPosition), (int)areaID);
					targetPosition = AstarUtil.LogicToGamePos(nearestWalkPos);
				}
				iTween.MoveTo(unit.gameObject, iTween.Hash("position", targetPosition, "easetype", iTween.EaseType.easeInCirc, "speed", speed, "oncomplete", "OnPullCompleted", "oncompletetarget", base.gameObject));
			}
		}

		/// <summary>
		/// This is the tween's oncomplete target, and it does nothing, so the unit stays stunned
		/// until the buff is removed.
		/// </summary>
		protected void OnPullCompleted()
		{
		}
	}
}
