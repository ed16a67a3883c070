/*
 * Moves straight toward the target at speed units per second in the XY plane. It follows a live
 * target transform and lands exactly on the target when the next step would pass it.
 */
using UnityEngine;

namespace valriren
{
	public class LinearMove : BaseObjectMove {
		protected override Vector3 NewPosition
		{
			get
			{
				if (targetTrans != null)
				{
					// An inactive target, or one at the origin, is dropped, and the object keeps
					// heading for the last recorded position.
					if (!targetTrans.gameObject.activeInHierarchy
					    || targetTrans.position == Vector3.zero)
					{
						targetTrans = null;
					}
					else
			        	targetPosition = targetTrans.position;
				}
				var vectorToTarget = targetPosition - transform.position;
				vectorToTarget.z = 0;
				vectorToTarget.Normalize();
				Vector3 movement = vectorToTarget * speed * PvpTime.deltaTime;
				// For example, with 5 units left and a 10-unit step, the object lands exactly on
				// the target instead of overshooting.
				if (movement.sqrMagnitude > Util2D.SqrDistance2DLogic(targetPosition, transform.position))
					return targetPosition;
				return transform.position + movement;
			}
		}
	}
}
