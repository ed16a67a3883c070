/*
 * Spawns pooled escort aircraft that each guard one friendly unit, up to aircraftMaxNumber at a
 * time. ProtectTarget checks the target with CheckProtecdTarget, builds an aircraft at an attach
 * point through CreateAircraft, hands it the target, and records both. Aircraft report their own
 * death through OnAircraftDead, and CleanUp kills any still alive. Projectiles fired by this unit
 * take their explosion damage and duration from its skill-level data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren {
	public class Unit_ArmsChief : Unit {
		public Unit_ArmsChiefAircraft aircraftPrefab;
		public int aircraftMaxNumber = 3;
		public List<Unit_ArmsChiefAircraft> aircrafts = new List<Unit_ArmsChiefAircraft>();

		protected List<BaseUnit> tempList = new List<BaseUnit>();
		/// <summary>
		/// Holds the target of the aircraft at the same index in aircrafts; both lists grow and
		/// shrink together, and OnAircraftDead relies on that.
		/// </summary>
		protected List<Unit> protectTargets = new List<Unit>();

		public override UnitIDEnum unitID {
			get {
				return UnitIDEnum.UU_Chief;
			}
		}

		public bool isAircraftsFull {
			get {
				return aircrafts.Count >= aircraftMaxNumber;
			}
		}

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void CleanUp() {
			DestroyAllAircrafts();
			base.CleanUp();
		}

		public void ProtectTarget(Unit target) {
			if (!CheckProtecdTarget(target)) {
				return;
			}

			Unit_ArmsChiefAircraft aircraft = CreateAircraft();
			if (aircraft == null) {
				return;
			}

			aircraft.Protect(target, this);
			aircrafts.Add(aircraft);
			protectTargets.Add(target);
		}

		public bool CheckProtecdTarget(Unit target) {
			if (target == null || target.isDead || IsEnemy (target) || !target.gameObject.activeInHierarchy) {
				return false;
			}

			if (isAircraftsFull || protectTargets.Contains (target)) {
				return false;
			}

			return true;
		}

		private void DestroyAllAircrafts() {
			for (int i = 0; i < aircrafts.Count; i++) {
				Unit_ArmsChiefAircraft aircraft = aircrafts [i];
				// Clearing chief first makes the aircraft's CleanUp skip its OnAircraftDead
				// callback, so the list is not shortened during this loop.
				aircraft.chief = null;
				if (aircraft != null) {
					aircraft.Die ();
				}
			}
			aircrafts.Clear ();
			protectTargets.Clear ();
		}

		public void OnAircraftDead(Unit_ArmsChiefAircraft f) {
			int index = aircrafts.IndexOf (f);
			if (index >= 0) {
				aircrafts.RemoveAt (index);
				protectTargets.RemoveAt (index);
			}
		}

		protected Unit_ArmsChiefAircraft CreateAircraft() {
			if (aircraftPrefab == null) {
				return null;
			}

			GameObject gameObj = PoolUtil.InstantiateWithPool (aircraftPrefab.gameObject, aircraftSpawnPosition);
			if (gameObj == null) {
				return null;
			}

			gameObj.SetActive (true);

			return gameObj.GetComponent<Unit_ArmsChiefAircraft> ();
		}

		protected Vector3 aircraftSpawnPosition {
			get {
				// Uses the attach point named Skill_ plus a PseudoRandom id, and falls back to the
				// unit's own position when there is no animator or no such point.
				int skillId = PseudoRandom.Range (1, 2);
				string spawnName = string.Format ("Skill_{0}", skillId);
				Vector3 position = transform.position;
				if (spriteAnimator) {
					Transform t = spriteAnimator.GetAttachPoint (spawnName);
					if (t) {
						position = t.position;
					}
				}

				return position;
			}
		}

        public override void OnBulletCreatedToSender(ProjectileComponent b) {
            UnitSkillLevelData data = UnitSkillLevelData.Get(UnitIDEnum.UU_Chief, skillLevel);
            if (data != null && b != null) {
                b.explosionDurationDamage = data.Damage;
                b.explosionDurationDamageCD = 1f;
                b.explosionDuration = data.Duration;
            }
        }
	}
}
