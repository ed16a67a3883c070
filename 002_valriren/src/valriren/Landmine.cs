/*
 * A LevelElement that, on each update, looks through the units in sight for a valid, non-flying
 * enemy. On finding one it runs a single explosion coroutine: show the mine, wait
 * visibleTimeBeforeExplode seconds, spawn the effect, then apply the optional buff and m_damage to
 * each valid non-flying enemy within m_explodeRange. Finally it returns the object to the pool.
 * The renderer is shown only in edit mode or to players friendly with the owner; this is refreshed
 * on init and on owner change. Damage, blast range and buff length come from config rows keyed by
 * unit ID and level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace valriren {
	public class Landmine : LevelElement {
		
		
		public UnitIDEnum m_landmineID = UnitIDEnum.UU_Mine;
		public float m_damage = 150;
		public float m_explodeRange = 200; // 地雷爆炸的范围
		public float m_triggerRange = 100; // 地雷探测范围
		
		public float visibleTimeBeforeExplode = 0.3f;
		public Buff  m_buff = null;
		public GameObject explosionEffect;
		protected bool explodeCoroutineRunning = false;
		protected HitInfo hitinfo = new HitInfo();
		public	float m_bufTimeLength	= 0;

		protected override int rangeOfDetectorGT {
			get {
				// Detector range in grid cells: the trigger range is cast to int and divided by
				// SiegeConfig.gridSize, then rounded up.
				return Mathf.CeilToInt((int)m_triggerRange / SiegeConfig.gridSize);
			}
		}
		
		public override UnitIDEnum unitID {
			get {
				return m_landmineID;
			}
		}

		protected override void Initialize() {
			base.Initialize();
			InitGridTrigger();
			UpdateVisibleState();
		}

		protected override void CleanUp() {
			StopAllCoroutines();
			// A stopped coroutine never reaches the line that clears this flag, so it is reset
			// here to let a later Explode start again.
			explodeCoroutineRunning = false;
			base.CleanUp();
		}

		protected virtual bool CheckTrigger() {
			foreach(BaseUnit u in unitsInSight) {
				Unit unit = u as Unit;
				if(UtilGO.isValid(unit) && !unit.isFlyUnit) {
					if(IsEnemy(unit)) {
						return true;
					}
				}
			}
			return false;
		}
		
		
		
		protected override void OnUpdate() {
			base.OnUpdate();
			if(CheckTrigger()) {
				Explode();
			}
		}
		
		public virtual void Explode() {
			// While the coroutine waits, CheckTrigger keeps succeeding each update; this flag
			// stops those calls from starting a second explosion.
			if(!explodeCoroutineRunning) {
				StartCoroutine(ExplodeCoroutine());
			}
		}
		
		protected IEnumerator ExplodeCoroutine() {
			explodeCoroutineRunning = true;
			
			SetVisible(true);
			yield return new WaitForSeconds(visibleTimeBeforeExplode);
			
			// Explode
			if(explosionEffect != null) {
				EffectManager.CreateEffect(gameObject, explosionEffect);
			}
			
			List<Unit> targets = GetExplodeTargets();
			foreach(Unit u in targets) {
				if(m_buff != null) {
					Buff buff = u.AddBuff(m_buff, gameObject);
					// A non-positive m_bufTimeLength keeps whatever duration AddBuff gave the
					// buff.
					if(buff != null && m_bufTimeLength > 0) {
						buff.lastTime = m_bufTimeLength;
					}
				}

				// One HitInfo is reset and reused for every target.
				hitinfo.Reset();
				hitinfo.hitValue = m_damage;
				u.battle.GetHit(hitinfo);
			}
			
			explodeCoroutineRunning = false;
			PoolUtil.DestroyWithPool(gameObject);

		}
		
		protected virtual List<Unit> GetExplodeTargets() {
			List<Unit> targets = new List<Unit>();
			List<BaseUnit> units = new List<BaseUnit>();
			// Blast targets come from a fresh grid query at the mine's position, not from
			// unitsInSight, using the same cell conversion as the detector range.
			GridsTrigger.GetDetectedInRange(transform.position, Mathf.CeilToInt((int)m_explodeRange / SiegeConfig.gridSize), units);
			
			foreach(BaseUnit u in units) {
				Unit unit = u as Unit;
				if(UtilGO.isValid(unit) && IsEnemy(unit) && !unit.isFlyUnit) {
					targets.Add(unit);
				}
			}
			return targets;
		}
		
		
		private void UpdateVisibleState()
		{
			SetVisible(isVisibleToPlayer);
		}

		protected void SetVisible(bool visible) {
			MeshRenderer mr = GetComponent<MeshRenderer>();
			if(mr != null) {
				mr.enabled = visible;
			}
		}
		
		protected bool isVisibleToPlayer {
			get {
				if(GameMgr.gameType == GameType.AsyncPVP_EditMode) {
					return true;
				}
				return playerOwner != null && playerOwner.IsFriend(PlayerManager.localPlayer);;
			}
		}

		public override void OnPlayerOwnerChange() {
			base.OnPlayerOwnerChange();
			UpdateVisibleState();
		}
		
		protected override void InitLevel() {
			level = LevelFromPlayerData;
		}

		public override bool LoadConfigData() {
			// The trap loader's result is returned even when the unit or level row is missing; the
			// inspector values then stay in place.
			bool bResult = LoadConfigDataForTrap();
			
			UnitData u = UnitData.Get(unitID);
			BuildingTrapLevelData b = BuildingTrapLevelData.Get(unitID, level);
			if (u != null && b != null) {
				m_explodeRange = u.Range;
				m_damage = b.Atk;
				m_bufTimeLength = b.Vertigotime;
			}
			
			return bResult;
		}
		
		protected override void DrawDebugInfo() {
			Matrix4x4 mat = new Matrix4x4();
			// Squashes the gizmo spheres to half height. Green shows the detection radius and red
			// the blast radius.
			mat.SetTRS(transform.position, Quaternion.identity, new Vector3(1, .5f, 1));
			Gizmos.matrix = mat;
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(Vector3.zero, m_triggerRange);
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(Vector3.zero, m_explodeRange);
		}
	}
}
