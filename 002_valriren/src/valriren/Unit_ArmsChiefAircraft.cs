/*
 * Escort unit bound to a chief. Protect links it to the chief and a target and takes the chief's
 * Tag. OnUpdate kills it once the target is missing, inactive, dead or no longer a friend. CleanUp
 * reports the death back to the chief and resets the links.
 */
using UnityEngine;

namespace valriren {
	public class Unit_ArmsChiefAircraft : Unit {
		public override UnitIDEnum unitID {
			get {
				return UnitIDEnum.UU_ChiefAircraft;
			}
		}

		public Unit protectTarget;
		public Unit_ArmsChief chief;
		public bool isProtecting;

		public bool CheckProtectTarget(Unit target) {
			if (target == null || target.battle == null || target.battle.isDead || !target.gameObject.activeInHierarchy || !IsFriend(target)) {
				return false;
			}

			return true;
		}

		protected override void InitMask() {
			base.InitMask();
			SetMask(UnitMask.canBeTargeted, false);
		}

		protected override void CleanUp() {
			base.CleanUp ();
			if (chief) {
				chief.OnAircraftDead (this);
			}
			chief = null;
			protectTarget = null;
			isProtecting = false;
		}

		public void Protect(Unit target, Unit_ArmsChief parent) {
			if (target == null || parent == null) {
				return;
			}

			chief = parent;
			protectTarget = target;
			Tag = parent.Tag;

			isProtecting = true;
		}

		protected override void OnUpdate ()
		{
			base.OnUpdate ();
			if (isProtecting && !CheckProtectTarget (protectTarget)) {
				Die ();
			}
		}
	}
}
