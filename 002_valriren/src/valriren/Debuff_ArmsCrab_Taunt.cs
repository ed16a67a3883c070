/*
 * Taunts the owning unit toward the sender. If the unit is already within 120 units, it is taunted
 * at once for lastTime. Otherwise it is stunned and tweened to a point 120 units from the sender
 * along the line between them, and the taunt happens when the tween completes. OnBuffRemove clears
 * the stun flag either way.
 */
using UnityEngine;

namespace valriren
{
	public class Debuff_ArmsCrab_Taunt : Buff
	{
		private float pullSpeed = 1000f;

		private float tauntDistance = 120f;

		public override void OnBuffAdd()
		{
			base.OnBuffAdd();
			if (inTauntDistance)
			{
				Taunt(ownerUnit as Unit, senderUnit as Unit, lastTime);
				return;
			}
			if (sender != null && owner != null)
			{
				// The direction points from sender to owner, so the target lies on the owner's
				// side of the sender, e.g. an owner 300 units away ends 120 units away.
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
			}
			base.OnBuffRemove();
		}

		protected void Taunt(Unit target, Unit taunter, float duration)
		{
			if (target != null && taunter != null && duration > 0f)
			{
				target.battle.Taunt(taunter.battle, duration);
			}
		}

		protected bool inTauntDistance
		{
			get
			{
				if (owner == null || sender == null)
				{
					return false;
				}
				return Util2D.Distance2DLogic(owner, sender) < tauntDistance;
			}
		}

		protected void Pull(Unit unit, Vector3 targetPosition, float speed)
		{
			if (!(unit == null) && UtilGO.isValid(unit) && !(speed <= 0f))
			{
				unit.StopMove();
				unit.StopAttack();
				unit.StopMorph();
				unit.isStunned = true;
				// oncompletetarget makes iTween call OnPullCompleted on this buff's GameObject
				// when the move ends.
				iTween.MoveTo(unit.gameObject, iTween.Hash("position", targetPosition, "easetype", iTween.EaseType.easeInCirc, "speed", speed, "oncomplete", "OnPullCompleted", "oncompletetarget", base.gameObject));
			}
		}

		protected void OnPullCompleted()
		{
			if (UtilGO.isValid(ownerUnit))
			{
				ownerUnit.isStunned = false;
				// The stun is lifted first and then the taunt runs for the full lastTime.
				Taunt(ownerUnit as Unit, senderUnit as Unit, lastTime);
			}
		}
	}
}
