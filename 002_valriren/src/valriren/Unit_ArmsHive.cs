/*
 * Keeps a flying carrier that cannot attack itself and instead manages a pool of fighter units.
 * The pool is filled with inactive fighters on Initialize and refilled one at a time after
 * fighterRestoreTime whenever it is below fighterMaxNumber. ReleaseFighter launches one inactive
 * fighter per fighterReleaseInterval, and RecallFighter marks every fighter to return. Fighters
 * take themselves out of the list through OnFighterDead, and every fighter is killed when the
 * carrier dies or is cleaned up. The animation prefix gains "_Opened" while unfolded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	public class Unit_ArmsHive : Unit
	{
		public Unit_ArmsHiveFighter fighterPrefab;

		public string fighterSpawnPoint = "Bullet_1";

		public int fighterMaxNumber = 8;

		public float fighterRestoreTime = 8f;

		/// <summary>
		/// Holds both launched fighters (active) and docked fighters (inactive); activeInHierarchy
		/// is what tells them apart.
		/// </summary>
		public List<Unit_ArmsHiveFighter> fighters = new List<Unit_ArmsHiveFighter>();

		protected Transform m_spawnPosTrans;

		private float lastReleaseTime;

		public float fighterReleaseInterval = 0.2f;

		private float lastRestoreTime;

        public Unit_ArmsHive()
            : base()
        {
        }

		protected override void InitMask()
		{
			base.InitMask();
			// Clearing canAttack leaves all fighting to the fighters; Attack and StopAttack below
			// do nothing.
			this.ClearMask(UnitMask.canAttack);
			this.SetMask(UnitMask.canFly);
		}

		public override UnitIDEnum unitID
		{
			get
			{
				return UnitIDEnum.UU_Hive;
			}
		}

		public override string animationClipPrefix
		{
			get
			{
				if (this.isUnfold)
				{
					return string.Format("{0}_Opened", base.animationClipPrefix);
				}
				return base.animationClipPrefix;
			}
		}

		public bool isFightersFull
		{
			get
			{
				return this.fighters.Count >= this.fighterMaxNumber;
			}
		}

		public Unit_ArmsHiveFighter activeFighter
		{
			get
			{
				foreach (Unit_ArmsHiveFighter unit_ArmsHiveFighter in this.fighters)
				{
					if (unit_ArmsHiveFighter.gameObject.activeInHierarchy)
					{
						return unit_ArmsHiveFighter;
					}
				}
				return null;
			}
		}

		public Unit_ArmsHiveFighter unactiveFighter
		{
			get
			{
				foreach (Unit_ArmsHiveFighter unit_ArmsHiveFighter in this.fighters)
				{
					if (!unit_ArmsHiveFighter.gameObject.activeInHierarchy)
					{
						return unit_ArmsHiveFighter;
					}
				}
				return null;
			}
		}

		public bool isFold
		{
			get
			{
				return this.currentMorphState == UnitMorphState.UU_Hive_Fold;
			}
		}

		public bool isUnfold
		{
			get
			{
				return this.currentMorphState == UnitMorphState.UU_Hive_Unfold;
			}
		}

		public Vector3 fighterSpawnPos
		{
			get
			{
				return this.fighterSpawnTrans.position;
			}
		}

		public Transform fighterSpawnTrans
		{
			get
			{
				// The attach-point lookup is cached after the first success; until then it falls
				// back to the carrier's own transform.
				if (this.m_spawnPosTrans == null && this.spriteAnimator != null)
				{
					this.m_spawnPosTrans = this.spriteAnimator.GetAttachPoint(this.fighterSpawnPoint);
				}
				if (this.m_spawnPosTrans)
				{
					return this.m_spawnPosTrans;
				}
				return base.transform;
			}
		}

		protected override void Initialize()
		{
			base.Initialize();
			this.InitFighter();
		}

		protected override void CleanUp()
		{
			base.CleanUp();
			this.DestroyAllFighter();
		}

		public override void InitMorph()
		{
			base.InitMorph();
			this.currentMorphState = UnitMorphState.UU_Hive_Fold;
		}

		protected override void OnMorphCompleted()
		{
			base.OnMorphCompleted();
			this.InitUnitAnimation();
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			this.RestoreFighter();
		}

		public override void Attack(GameObject go)
		{
		}

		public override void StopAttack()
		{
		}

		public void RestoreFighter()
		{
			if (this.isFightersFull)
			{
				return;
			}
			// Restores at most one fighter per fighterRestoreTime. For example, with an 8-second
			// interval, a carrier one short gets its replacement 8 seconds after the last restore.
			if (PvpTime.time - this.lastRestoreTime < this.fighterRestoreTime)
			{
				return;
			}
			Unit_ArmsHiveFighter unit_ArmsHiveFighter = UnityEngine.Object.Instantiate(this.fighterPrefab, base.transform.position, this.fighterPrefab.transform.rotation) as Unit_ArmsHiveFighter;
			// New fighters start docked until ReleaseFighter activates them.
			unit_ArmsHiveFighter.gameObject.SetActive(false);
			this.fighters.Add(unit_ArmsHiveFighter);
			this.lastRestoreTime = PvpTime.time;
		}

		public bool isReleaseFighterCompleted
		{
			get
			{
				// Release is finished once no docked fighter is left.
				return this.unactiveFighter == null;
			}
		}

		public void ReleaseFighter()
		{
			// Spaces launches out. At 0.2 seconds apart, releasing 8 fighters takes at least 1.4
			// seconds of repeated calls.
			if (PvpTime.time - this.lastReleaseTime < this.fighterReleaseInterval)
			{
				return;
			}
			Unit_ArmsHiveFighter unit_ArmsHiveFighter = this.unactiveFighter;
			if (unit_ArmsHiveFighter == null)
			{
				return;
			}
			this.ActiveFighter(unit_ArmsHiveFighter);
			this.lastReleaseTime = PvpTime.time;
		}

		public bool isRecallFighterCompleted
		{
			get
			{
				// Recall is finished once every fighter has deactivated itself at the carrier.
				return this.activeFighter == null;
			}
		}

		public void RecallFighter()
		{
			foreach (Unit_ArmsHiveFighter unit_ArmsHiveFighter in this.fighters)
			{
				if (unit_ArmsHiveFighter == null)
				{
					break;
				}
				// Only sets each fighter's recall flag; a fighter deactivates itself later in
				// DisActive once it is back in range of the carrier.
				unit_ArmsHiveFighter.Recall();
			}
		}

		private void InitFighter()
		{
			if (this.fighterPrefab == null)
			{
				return;
			}
			// Clears any existing pool first so re-initializing does not double the fighter count.
			this.DestroyAllFighter();
			for (int i = 0; i < this.fighterMaxNumber; i++)
			{
				Unit_ArmsHiveFighter unit_ArmsHiveFighter = UnityEngine.Object.Instantiate(this.fighterPrefab, base.transform.position, this.fighterPrefab.transform.rotation) as Unit_ArmsHiveFighter;
				unit_ArmsHiveFighter.gameObject.SetActive(false);
				this.fighters.Add(unit_ArmsHiveFighter);
			}
		}

		private void DestroyAllFighter()
		{
			for (int i = 0; i < this.fighters.Count; i++)
			{
				Unit_ArmsHiveFighter unit_ArmsHiveFighter = this.fighters[i];
				if (unit_ArmsHiveFighter != null && unit_ArmsHiveFighter.battle)
				{
					// Fighters are killed through their battle component rather than destroyed
					// outright.
					unit_ArmsHiveFighter.battle.Die();
				}
			}
			this.fighters.Clear();
		}

		public void OnFighterDead(Unit_ArmsHiveFighter f)
		{
			this.fighters.Remove(f);
		}

		public override void RaiseUnitEvent(UnitEvent e, params object[] eventData)
		{
			base.RaiseUnitEvent(e, eventData);
			if (e == UnitEvent.UnitDead)
			{
				this.DestroyAllFighter();
			}
		}

		private void ActiveFighter(Unit_ArmsHiveFighter f)
		{
			if (f == null)
			{
				return;
			}
			f.Release(this);
		}
	}
}
