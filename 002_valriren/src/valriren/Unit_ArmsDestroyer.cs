/*
 * Makes a unit turn to face its destination before moving, and attack in bursts of three shots
 * while its head tracks the target. Move runs MoveCoroutine, which waits for LookAt to finish and
 * then hands the destination to the move component. isMoveCompleted stays false while that turn is
 * in progress. StopMove and CleanUp stop the coroutine by name, clear its flag, and end any morph.
 */
using System.Collections;
using UnityEngine;

namespace valriren {
	[DisallowMultipleComponent]
	public class Unit_ArmsDestroyer : Unit {
        public override UnitIDEnum unitID
        {
            get
            {
                return UnitIDEnum.UU_Destroyer;
            }
        }

		protected bool isMoveCoroutineRunning = false;
		public float deadZone = 150;
		/// <summary>
		/// Reports incomplete while the turn coroutine runs, so callers don't treat a unit that has
		/// not started moving as having arrived.
		/// </summary>
		public override bool isMoveCompleted { 
			get { 
				if (isMoveCoroutineRunning) {
					return false;
				}
				return move == null || move.isCompletedPath (); 
			} 
		}

		public override void Move(GameObject go) {
			// A new move request is ignored while a turn is still in progress.
			if (isMoveCoroutineRunning) {
				return;
			}
			if (!gameObject.activeInHierarchy) {
				return;
			}
			StopAttack();
			StopMove();
			// Started by name so that StopMove can end it with StopCoroutine("MoveCoroutine").
			StartCoroutine ("MoveCoroutine", new ObjectOrPosition (go));
		}

		public override void Move(Vector3 pos) {
			if (isMoveCoroutineRunning) {
				return;
			}
			if (!gameObject.activeInHierarchy) {
				return;
			}
			StopAttack();
			StopMove();
			StartCoroutine ("MoveCoroutine", new ObjectOrPosition (pos));
		}

		protected IEnumerator MoveCoroutine(ObjectOrPosition target) {
			if (target == null) {
				yield break;
			}
			isMoveCoroutineRunning = true;
			LookAt (GetLookAtDirection(target));
			while (!isLookAtCompleted) {
				yield return null;
			}
			if (target.isObject) {
				move.MoveTo (target.gameObject);
			} else {
				move.MoveTo (target.position);
			}
            // Waits one frame after handing off to the move component before clearing the flag, so
            // isMoveCompleted switches over to move.isCompletedPath only after that frame.
            yield return null;
            isMoveCoroutineRunning = false;
		}

		/// <summary>
		/// Returns a unit vector toward the object or position, or Vector3.zero when the target
		/// holds neither.
		/// </summary>
		private Vector3 GetLookAtDirection(ObjectOrPosition target) {
			if (target == null) {
				return Vector3.zero;
			}
			if (target.isObject) {
				Vector3 d = target.gameObject.transform.position - transform.position;
				return d.normalized;
			} else if (target.isPosition) {
				return (target.position - transform.position).normalized;
			} else {
				return Vector3.zero;
			}
		}

		public override void StopMove() {
			if (isMoveCoroutineRunning) {
				StopCoroutine ("MoveCoroutine");
				isMoveCoroutineRunning = false;
			}
			if (isMorphing) {
				StopMorph ();
			}

            base.StopMove();
        }

		protected override IEnumerator AttackCoroutine(GameObject go) {
			if (!battle.IsValidEnemy (go) || !IsInAttackRange (go)) {
				yield break;
			}

			isAttacking = true;
			HeadLookAt (go);

			while (!isLookAtCompleted) {
				yield return null;
			}

			// Range and validity are checked only before each burst, so a burst of three runs in
			// full even if the target leaves range partway through.
			while (true) {
				if (!battle.IsValidEnemy (go) || !IsInAttackRange (go)) {
					break;
				}

				// Waits until battle.isAttackCD reports true before starting the next burst.
				while (!battle.isAttackCD) {
					yield return null;
				}
				HeadLookAt (go);
				while (!isLookAtCompleted) {
					yield return null;
				}

				int attackTimes = 3;
				for (int i = 0; i < attackTimes; i++) {
					// The cooldown is reset before each of the three shots, which lets them fire
					// back to back within one burst.
					battle.ResetAttackCD ();
					yield return null;
					battle.Attack (go);
					while (battle.isAttacking) {
						yield return null;
					}
				}
			}
			isAttacking = false;
		}

		protected void HeadLookAt(GameObject go) {
			if (go == null) {
				return;
			}
			HeadLookAt ((go.transform.position - transform.position).normalized);
		}

		protected void HeadLookAt(Vector3 dir) {
			if (compositeAnimator != null) {
				compositeAnimator.ChildLookAt (dir, 0);
			}
		}

		public override void LookAt (Vector3 dir)
		{
			HeadLookAt (dir);
			base.LookAt (dir);
		}

		/// <summary>
		/// When a CompositeAnimationComponent is present, a turn counts as finished only when both
		/// the body and the head have finished turning.
		/// </summary>
		public override bool isLookAtCompleted {
			get {
				CompositeAnimationComponent c = GetCachedComponent <CompositeAnimationComponent> ();
				if (c != null) {
					return base.isLookAtCompleted && c.isLookAtCompleted;
				} else {
					return base.isLookAtCompleted;
				}
			}
		}

		protected override void CleanUp() {
			StopMove ();
			StopAttack ();
			base.CleanUp ();
		}
	}
}
