/*
 * Base for AI commanders. It resolves its player and a default enemy, keeps lists of that player's
 * units and buildings current from unit events, and calls UpdateAI on a fixed interval. Initialize
 * replays existing tagged units through OnUnitCreate and subscribes to the global unit event feed,
 * and CleanUp on destroy removes that subscription. Subclasses override virtual hooks for
 * creation, destruction, owner change and attacks on buildings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace valriren {
	public class BaseCommander : PvpBehaviour {
		public string commanderName = "AICommander";

		private Player m_player;
		private Player m_enemyPlayer;
		public Building baseBuilding;
		public PlayerTag playerTag = PlayerTag.PlayerAI;

		protected float updateInterval = 1f;
		/// <summary>
		/// -1 marks that UpdateAI has never run, so the first RealUpdate calls it immediately.
		/// </summary>
		protected float preUpdateTime = -1f;

		[Header("-------------------Unit Manager-------------------")]
		public List<BaseUnit> allBaseUnits = new List<BaseUnit>();
		public List<Building> myBuildings = new List<Building>();
		public List<Unit> myUnits = new List<Unit>();
		/// <summary>
		/// Units are added here as well as to myUnits, and this class removes them only when they
		/// are destroyed.
		/// </summary>
		public List<Unit> myUnallocUnits = new List<Unit>();

		private void Start() {
			Initialize();
		}
		
		protected override void OnDestroy() {
			base.OnDestroy();
			CleanUp();
		}

		protected override void RealUpdate () {
			base.RealUpdate ();
			// Runs only when strictly more than updateInterval has passed. Example: with the last
			// run at 3.0, a frame at 4.0 is skipped and the next later frame runs.
			if(preUpdateTime < 0 || PvpTime.time - preUpdateTime > updateInterval) {
				UpdateAI();
				preUpdateTime = PvpTime.time;
			}
		}

		// Virtual Methods
		public virtual void Initialize() {
			InitPlayer();
			InitUnits();
			// Register Unit Event(UnitCreate/UnitEvade/...etc)
			UnitManager.OnUnitEventCallback += UnitEventCallback;
		}

		public virtual void CleanUp() {
			m_player = null;
			UnitManager.OnUnitEventCallback -= UnitEventCallback;
		}

		/// <summary>
		/// The enemy is the first non-null player other than this one; no IsEnemy check is made.
		/// </summary>
		protected virtual void InitPlayer() {
			m_player = PlayerManager.GetPlayer(playerTag);
			m_enemyPlayer = null;
			if(player == null) {
				return;
			}
			foreach(Player p in PlayerManager.players) {
				if(p != null && p != player) {
					m_enemyPlayer = p;
					break;
				}
			}
		}

		protected virtual void UpdateAI() {

		}

		public Player player {
			get {
				return m_player;
			}
		}

		public Player enemyPlayer {
			get {
				return m_enemyPlayer;
			}
		}

		protected void InitUnits() {
			if(player == null) {
				return;
			}
			List<BaseUnit> units = new List<BaseUnit>();
			// Existing units go through OnUnitCreate, so the lists match what creation events
			// would have built.
			UnitManager.GetUnitsByTag<BaseUnit>(player.playerTagStr, ref units);
			foreach(BaseUnit u in units) {
				OnUnitCreate(u);
			}

			baseBuilding = null;
			// The first building with either base unit ID wins; baseBuilding stays null if there
			// is none.
			foreach(Building b in myBuildings) {
				if(b.unitID == UnitIDEnum.US_CommandCenter ||
				   b.unitID == UnitIDEnum.AS_Base) {
					baseBuilding = b;
					break;
				}
			}
		}

		// Automatically invoked when a unit event occurs
		protected virtual void UnitEventCallback(UnitEventInfo info) {
			// Other event kinds are ignored. This handler gets both the global feed and the
			// per-unit subscriptions added in OnUnitCreate.
			switch(info.unitEvent) {
			case UnitEvent.GetHit:
				OnUnderAttack(info.sender);
				break;
			case UnitEvent.UnitCreate:
				OnUnitCreate(info.sender);
				break;
			case UnitEvent.UnitDestroy:
				OnUnitDestroy(info.sender);
				break;
			case UnitEvent.PlayerOwnerChange:
				OnUnitCampChange(info.sender);
				break;
			}
		}

		protected virtual void OnUnitCampChange(BaseUnit u) {

		}

		// A new unit has been created
		protected virtual void OnUnitCreate(BaseUnit u) {
			// Units with other owners are ignored. A Unit enters myUnits and myUnallocUnits only
			// if it has a battle component and can be targeted, while buildings are always listed.
			if(u == null || !isMyUnit(u)) {
				return;
			}
			u.UnitEventCallback += UnitEventCallback;
			allBaseUnits.Add(u);
			Unit mercu = u as Unit;
			if(mercu != null && mercu.battle != null && mercu.canBeTargeted) {
				myUnits.Add(mercu);
				myUnallocUnits.Add(mercu);
			}
			Building merbu = u as Building;
			if(merbu != null) {
				myBuildings.Add(merbu);
			}
		}

		// A unit has been destroyed
		protected virtual void OnUnitDestroy(BaseUnit u) {
			if(u == null || !isMyUnit(u)) {
				return;
			}
			u.UnitEventCallback -= UnitEventCallback;
			allBaseUnits.Remove(u);
			// A failed cast passes null, which matches nothing, because only non-null entries are
			// ever added.
			myUnits.Remove(u as Unit);
			myBuildings.Remove(u as Building);
			myUnallocUnits.Remove(u as Unit);
		}

		// A unit is under attack
		protected virtual void OnUnderAttack(BaseUnit u) {
			// Only tracked units count. Attacks on tracked buildings go to OnBuildingUnderAttack,
			// and attacks on mobile units do nothing here.
			if(u == null || !allBaseUnits.Contains(u)) {
				return;
			}
			if(myBuildings.Contains(u as Building)) {
				OnBuildingUnderAttack(u as Building);
			}
		}

		protected bool isMyUnit(BaseUnit u) {
			if(u == null || u.playerOwner != player) {
				return false;
			}
			return true;
		}
		
		protected bool isValidEnemy(BaseUnit u) {
			// Requires player to be set, because it calls player.IsEnemy. Inactive, dead or
			// battle-less units fail.
			if(u == null || u.battle == null || !u.gameObject.activeInHierarchy || u.battle.isDead || !player.IsEnemy(u.playerOwner)) {
				return false;
			}
			return true;
		}

		protected bool isValidFriend(BaseUnit u) {
			if(u == null || u.battle == null || !u.gameObject.activeInHierarchy || u.battle.isDead || !player.IsFriend(u.playerOwner)) {
				return false;
			}
			return true;
		}

		protected virtual void OnBuildingUnderAttack(Building b) {

		}

		/// <summary>
		/// Returns a new empty list for a null target or a range of 0 or less. Detected components
		/// that are not BaseUnits cast to null and fail the friend check.
		/// </summary>
		protected List<BaseUnit> GetFriendsNearTarget(BaseUnit target, int gridRange) {
			List<BaseUnit> retUnits = new List<BaseUnit>();
			if(target == null || gridRange <= 0) {
				return retUnits;
			}
			List<GridsTrigger> detectors = new List<GridsTrigger>();
			GridsTrigger.GetDetectedInRange(target.transform.position, gridRange, detectors);
			if(detectors.Count == 0) {
				return retUnits;
			}
			foreach(GridsTrigger gt in detectors) {
				BaseUnit bu = gt.toBeContainedComponent as BaseUnit;
				if(isValidFriend(bu)) {
					retUnits.Add(bu);
				}
			}
			return retUnits;
		}

		/// <summary>
		/// Runs the same grid query as GetFriendsNearTarget but filters with isValidEnemy.
		/// </summary>
		protected List<BaseUnit> GetEnemysNearTarget(BaseUnit target, int gridRange) {
			List<BaseUnit> retUnits = new List<BaseUnit>();
			if(target == null || gridRange <= 0) {
				return retUnits;
			}
			List<GridsTrigger> detectors = new List<GridsTrigger>();
			GridsTrigger.GetDetectedInRange(target.transform.position, gridRange, detectors);
			if(detectors.Count == 0) {
				return retUnits;
			}
			foreach(GridsTrigger gt in detectors) {
				BaseUnit bu = gt.toBeContainedComponent as BaseUnit;
				if(isValidEnemy(bu)) {
					retUnits.Add(bu);
				}
			}
			return retUnits;
		}
	}

}
