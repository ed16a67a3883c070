/*
 * Runs a fighter launched and recalled by a carrier unit. Release binds it to the carrier, copies
 * the carrier's Tag, activates it at the spawn point and runs a short fly-out animation. Its sight
 * list is copied from the carrier. Recall only sets a flag, and DisActive hides the fighter once
 * it is within attack range of the carrier, so the carrier can launch it again. CleanUp tells the
 * carrier to drop it from its fighter list.
 */
using System.Collections;
using UnityEngine;

namespace valriren
{
	[DisallowMultipleComponent]
	public class Unit_ArmsHiveFighter : Unit
	{
		protected Unit_ArmsHive hive;

		/// <summary>
		/// Set by Recall and cleared by Release or DisActive; needReturnToHive reads it together
		/// with the carrier reference.
		/// </summary>
		public bool isRecallingToHive;

		protected bool isReleaseAnimating;

		protected int sortingOrderOffset = 100;

		public float flyRange = 250f;

		protected string releaseAniName = "ArmsHiveAircraft_Unfold_1";

        public Unit_ArmsHiveFighter()
            : base()
        {
        }

		public override UnitIDEnum unitID
		{
			get
			{
				return UnitIDEnum.UU_HiveAircraft;
			}
		}

		protected override void InitMask()
		{
			base.InitMask();
			// Fighters are kept out of team membership and fly.
			this.ClearMask(UnitMask.CanJoinTeam);
			this.SetMask(UnitMask.canFly);
		}

		public override string GetAnimationClip(UnitAnimation ani)
		{
			// Only two clips are ever used: attack while the battle component is attacking, walk
			// for every other request.
			if (this.battle.isAttacking)
			{
				return base.GetAnimationClip(UnitAnimation.Attack);
			}
			return base.GetAnimationClip(UnitAnimation.Walk);
		}

		public GameObject hiveObject
		{
			get
			{
				return (!(this.hive != null)) ? null : this.hive.gameObject;
			}
		}

		public GameObject hiveSpawnPoint
		{
			get
			{
				return (!(this.hive != null)) ? null : this.hive.fighterSpawnTrans.gameObject;
			}
		}

		public bool haveEnemyTarget
		{
			get
			{
				return this.battle && !this.battle.isEnemeyDeadOrNull;
			}
		}

		private Vector3 enemyPosition
		{
			get
			{
				return (!this.haveEnemyTarget) ? Vector3.zero : this.battle.enemy.transform.position;
			}
		}

		public bool needReturnToHive
		{
			get
			{
				return !(this.hive == null) && this.isRecallingToHive;
			}
		}

		public Vector3 randomFlyPos(GameObject target)
		{
			Vector3 position = base.transform.position;
			if (target == null)
			{
				return position;
			}
			// Aims flyRange units toward the target and then adds a random offset within
			// attackRange. For example, from the origin toward a target at (100,0,0) with flyRange
			// 250, the base point is (250,0,0).
			Vector3 normalized = (target.transform.position - position).normalized;
			Vector3 vector = position + normalized * this.flyRange;
			Vector3 b = PseudoRandom.insideUnitSphere * this.battle.attackRange;
			return vector + b;
		}

		protected override void CleanUp()
		{
			base.CleanUp();
			if (this.hive)
			{
				this.hive.OnFighterDead(this);
			}
			this.isReleaseAnimating = false;
		}

		public void DisActive()
		{
			// While it has a carrier, the fighter only docks once the carrier is within its attack
			// range; a fighter without a carrier docks at once.
			if (this.hive && !this.battle.IsInAttackRange(this.hiveObject))
			{
				return;
			}
			this.isRecallingToHive = false;
			base.gameObject.SetActive(false);
		}

		public void Recall()
		{
			this.isRecallingToHive = true;
		}

		public void Release(Unit_ArmsHive h)
		{
			if (h == null)
			{
				return;
			}
			this.hive = h;
			// Copying the carrier's Tag puts the fighter on the carrier's side.
			this.Tag = h.Tag;
			this.isRecallingToHive = false;
			// The object is activated before the teleport and before ReleaseAnimation starts its
			// coroutine, which Unity will not run on an inactive object.
			base.gameObject.SetActive(true);
			this.Teleport(h.fighterSpawnPos);
			this.ReleaseAnimation();
		}

		public void ReleaseAnimation()
		{
			// Prevents a second fly-out coroutine from starting while one is already running.
			if (this.isReleaseAnimating)
			{
				return;
			}
			base.StartCoroutine(this.ReleaseCoroutine());
		}

		protected IEnumerator ReleaseCoroutine()
		{
			this.isReleaseAnimating = true;
			float range = 200f;
			Vector3 pos = PseudoRandom.onUnitSphere * range;
			// Zeroing z keeps the fly-out in the 2D plane, so the offset is at most 200 units
			// long.
			pos.z = 0f;
			Vector3 movePos = base.transform.position + pos;
			this.LookAt(movePos);
			if (!this.isLookAtCompleted)
			{
				yield return null;
			}
			this.Move(movePos);
			// The flag stays set until the release animation coroutine has finished.
			yield return base.StartCoroutine(this.PlayAnimationCoroutine(this.releaseAniName));
			this.isReleaseAnimating = false;
			yield break;
		}

		public override void Attack(GameObject go)
		{
			if (this.battle)
			{
				this.battle.Attack(go);
			}
		}

		public override void Move(GameObject go)
		{
			if (this.move)
			{
				this.move.MoveTo(go);
			}
		}

		public override void Move(Vector3 pos)
		{
			if (this.move)
			{
				this.move.MoveTo(pos);
			}
		}

		protected override void UpdateUnitsInSight()
		{
			this.unitsInSight.Clear();
			if (this.hive != null)
			{
				this.unitsInSight.AddRange(this.hive.unitsInSight);
			}
		}

		public override bool IsPushable
		{
			get
			{
				return true;
			}
		}

		protected override void UpdateSortingOrder()
		{
			if (this.sprite && this.unitTransform)
			{
				// The extra sortingOrderOffset draws fighters above units at the same position.
				this.sprite.SortingOrder = UtilExtern.CalculateSortingOrder(this.unitTransform) + this.sortingOrderOffset;
			}
		}

		protected void OnActionCompleted()
		{
			this.RaiseUnitEvent(UnitEvent.StandStart, new object[0]);
		}

		public override void LoadOtherPrefabs()
		{
			this.InitMask();
		}
	}
}
