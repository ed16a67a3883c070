/*
 * Drives a neutral mercenary team that has no player input of its own. InitAI binds the team to an
 * owner, finds the first player that owner treats as an enemy, and builds an ordered chain of
 * target selectors from the chosen priority. AddUnit creates the team on first use, then merges
 * later units in and re-issues the current attack order. Once per interval the update drops a
 * target that is invisible or invalid; when no target is held, it walks the selector chain until
 * one returns a target and forces the whole team to attack it. A per-target event subscription
 * clears the target when it dies, is destroyed or changes owner, so the next tick picks again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren {
	/// <summary>
	/// For neutral AI commander
	/// </summary>
	public class AI_MercaneryTeam : PvpBehaviour {
		
		public Team mercaneryTeam;				// Team of neutral camp

		/// <summary>
		/// Target the team is forced to attack; null means the next AI tick runs the selector
		/// chain.
		/// </summary>
		protected BaseUnit currentTarget;

		/// <summary>
		/// Selectors are tried in array order, and SelectTargetAndAttack skips slots left null.
		/// </summary>
		private TargetSelector[] targetSelectors;

		private Player enemyPlayer;
		private Player playerOwner;
		
		/// <summary>
		/// Seconds between AI ticks. preUpdateTime starts at -1, so the first tick runs as soon as
		/// game time reaches 0.
		/// </summary>
		protected float aiUpdateInterval = 1f;
		protected float preUpdateTime = -1f;
		protected MercaneryTargetPriority targetPriority = MercaneryTargetPriority.DefenseBuildingFirst;

		/// <summary>
		/// With a null owner this returns before setting the enemy or the selectors, so
		/// SelectTargetAndAttack stays a no-op. Only the first enemy found in PlayerManager.players
		/// is kept.
		/// </summary>
		public void InitAI(Player owner, MercaneryTargetPriority tp) {
			playerOwner = owner;
			if(playerOwner == null) {
				return;
			}
			enemyPlayer = null;
			foreach(Player p in PlayerManager.players) {
				if(playerOwner.IsEnemy(p)) {
					enemyPlayer = p;
					break;
				}
			}
			SetTargetPriority(tp);
		}

		/// <summary>
		/// Rebuilds the chain for the given priority, and None falls through to the unit-first
		/// order. The four-entry orders sit in five-slot arrays, and AirUnitFirst fills five of six
		/// slots, so each array has a trailing null slot. A value with no case here leaves the
		/// chain null.
		/// </summary>
		protected void SetTargetPriority(MercaneryTargetPriority tp) {
			targetPriority = tp;
			targetSelectors = null;
			switch(targetPriority) {

			case MercaneryTargetPriority.None:
			case MercaneryTargetPriority.UnitFirst:
				targetSelectors = new TargetSelector[5];
				targetSelectors[0] = new TargetSelector(SelectUnitTarget);
				targetSelectors[1] = new TargetSelector(SelectDefenseBuildingTarget);
				targetSelectors[2] = new TargetSelector(SelectResourceBuildingTarget);
				targetSelectors[3] = new TargetSelector(SelectDefaultBuildingTarget);
				break;

			case MercaneryTargetPriority.DefenseBuildingFirst:
				targetSelectors = new TargetSelector[5];
				targetSelectors[0] = new TargetSelector(SelectDefenseBuildingTarget);
				targetSelectors[1] = new TargetSelector(SelectUnitTarget);
				targetSelectors[2] = new TargetSelector(SelectResourceBuildingTarget);
				targetSelectors[3] = new TargetSelector(SelectDefaultBuildingTarget);
				break;

			case MercaneryTargetPriority.ResourceBuildingFirst:
				targetSelectors = new TargetSelector[5];
				targetSelectors[0] = new TargetSelector(SelectResourceBuildingTarget);
				targetSelectors[1] = new TargetSelector(SelectDefenseBuildingTarget);
				targetSelectors[2] = new TargetSelector(SelectUnitTarget);
				targetSelectors[3] = new TargetSelector(SelectDefaultBuildingTarget);
				break;

			case MercaneryTargetPriority.AirUnitFirst:
				targetSelectors = new TargetSelector[6];
				targetSelectors[0] = new TargetSelector(SelectAirUnitTarget);
				targetSelectors[1] = new TargetSelector(SelectUnitTarget);
				targetSelectors[2] = new TargetSelector(SelectDefenseBuildingTarget);
				targetSelectors[3] = new TargetSelector(SelectResourceBuildingTarget);
				targetSelectors[4] = new TargetSelector(SelectDefaultBuildingTarget);
				break;

			}
		}

		/// <summary>
		/// Null or empty lists are ignored. Newly added units are ordered onto the current target
		/// at once instead of waiting for the next tick.
		/// </summary>
		public void AddUnit(List<Unit> units) {
			if(units == null || units.Count == 0) {
				return;
			}
			if(mercaneryTeam == null) {
				CreateTeam(units);
				return;
			}
			mercaneryTeam.AddUnits(units);
			if(currentTarget != null) {
				mercaneryTeam.ForceAttack(currentTarget);
			}
		}

		/// <summary>
		/// Needs InitAI to have set an owner with a team manager. Otherwise the team stays null and
		/// a later AddUnit call tries again. Tactics are switched off on the new team.
		/// </summary>
		protected void CreateTeam(List<Unit> units) {
			if(units == null || units.Count == 0) {
				return;
			}
			if(playerOwner == null || playerOwner.teamManager == null) {
				return;
			}
			mercaneryTeam = playerOwner.teamManager.CreateTeam(units);
			if(mercaneryTeam) {
				mercaneryTeam.CanTouchTactics = false;
			}
		}

		protected override void RealUpdate () {
			UpdateMercaneryTeamAI();
		}

		private void UpdateMercaneryTeamAI() {

			// Example: with the last tick at 3.0 and an interval of 1, a frame at 3.6 returns
			// early and a frame at 4.0 runs.
			if(PvpTime.time - preUpdateTime < aiUpdateInterval) {
				return;
			}
			preUpdateTime = PvpTime.time;

			if(mercaneryTeam == null || mercaneryTeam.UnitCount == 0) {
				return;
			}

			// An invisible or invalid target is dropped here, so a new one is chosen in the same
			// tick.
			if(currentTarget != null) {
				if(!currentTarget.IsVisible || !UtilGO.isValid(currentTarget)) {
					currentTarget = null;
				}
			}
			
			if(currentTarget != null) {
				return;
			}

			SelectTargetAndAttack();
		}

		// There may be some performance issues
		private BaseUnit SelectUnitTarget() {
			// Returns the enemy unit nearest the team position by squared 2D distance. Validity is
			// judged by the first team member's battle component.
			if(enemyPlayer == null || mercaneryTeam == null || mercaneryTeam.TeamUnits.Count == 0) {
				return null;
			}
			List<Unit> enemyUnits = enemyPlayer.playerUnits;
			Vector3 mercanaryPos = mercaneryTeam.UI.TeamPosition;
			// minDistSqr starts at -1 as a "nothing found yet" marker, so the first valid enemy is
			// always taken. Example: distances 25, 9 and 16 give the one at 9, because 16 is not
			// below 9.
			float minDistSqr = -1f;
			BaseUnit nearestUnit = null;
			Unit firstUnit = mercaneryTeam.TeamUnits[0];
			if(firstUnit == null || firstUnit.battle == null) {
				return null;
			}
			foreach(Unit eUnit in enemyUnits) {
				if(!firstUnit.battle.IsValidEnemy(eUnit)) {
					continue;
				}
				float distSqr = Util2D.SqrDistance2DLogic(mercanaryPos, eUnit.transform.position);
				if(distSqr < minDistSqr || minDistSqr < 0) {
					nearestUnit =  eUnit;
					minDistSqr = distSqr;
				}
			}
			return nearestUnit;
		}

		/// <summary>
		/// Uses the same nearest search as SelectUnitTarget, but only over valid enemies that are
		/// flying units. Returns null when no valid enemy flies.
		/// </summary>
		private BaseUnit SelectAirUnitTarget() {
			if(enemyPlayer == null || mercaneryTeam == null || mercaneryTeam.TeamUnits.Count == 0) {
				return null;
			}
			List<Unit> enemyUnits = enemyPlayer.playerUnits;
			Vector3 mercanaryPos = mercaneryTeam.UI.TeamPosition;
			float minDistSqr = -1f;
			BaseUnit nearestUnit = null;
			Unit firstUnit = mercaneryTeam.TeamUnits[0];
			if(firstUnit == null || firstUnit.battle == null) {
				return null;
			}
			foreach(Unit eUnit in enemyUnits) {
				if(!firstUnit.battle.IsValidEnemy(eUnit) || !eUnit.isFlyUnit) {
					continue;
				}
				float distSqr = Util2D.SqrDistance2DLogic(mercanaryPos, eUnit.transform.position);
				if(distSqr < minDistSqr || minDistSqr < 0) {
					nearestUnit =  eUnit;
					minDistSqr = distSqr;
				}
			}
			return nearestUnit;
		}

		// There may be some performance issues
		private BaseUnit SelectResourceBuildingTarget() {
			// Finds the nearest valid enemy building whose type is Res.
			if(enemyPlayer == null) {
				return null;
			}
			List<Building> enemyBuildings = enemyPlayer.playerBuildings;
			Vector3 mercanaryPos = mercaneryTeam.UI.TeamPosition;
			float minDistSqr = -1f;
			BaseUnit nearestBuilding = null;
			foreach(Building eBuilding in enemyBuildings) {
				if(!UtilGO.isValid(eBuilding)) {
					continue;
				}
				if(eBuilding.buildingType != DefenseBuildingType.Res) {
					continue;
				}
				float distSqr = Util2D.SqrDistance2DLogic(mercanaryPos, eBuilding.transform.position);
				if(distSqr < minDistSqr || minDistSqr < 0) {
					nearestBuilding = eBuilding;
					minDistSqr = distSqr;
				}
			}
			return nearestBuilding;
		}

		// There may be some performance issues
		private BaseUnit SelectDefenseBuildingTarget() {
			// Finds the nearest valid enemy building of type Atk, the kind that
			// DefenseBuildingFirst tries first.
			if(enemyPlayer == null) {
				return null;
			}
			List<Building> enemyBuildings = enemyPlayer.playerBuildings;
			Vector3 mercanaryPos = mercaneryTeam.UI.TeamPosition;
			float minDistSqr = -1f;
			BaseUnit nearestBuilding = null;
			foreach(Building eBuilding in enemyBuildings) {
				if(!UtilGO.isValid(eBuilding)) {
					continue;
				}
				if(eBuilding.buildingType != DefenseBuildingType.Atk) {
					continue;
				}
				float distSqr = Util2D.SqrDistance2DLogic(mercanaryPos, eBuilding.transform.position);
				if(distSqr < minDistSqr || minDistSqr < 0) {
					nearestBuilding = eBuilding;
					minDistSqr = distSqr;
				}
			}
			return nearestBuilding;
		}

		// There may be some performance issues
		private BaseUnit SelectDefaultBuildingTarget() {
			// Fallback over every valid enemy building regardless of type, so it returns a
			// building whenever any valid enemy building remains.
			if(enemyPlayer == null) {
				return null;
			}
			List<Building> enemyBuildings = enemyPlayer.playerBuildings;
			Vector3 mercanaryPos = mercaneryTeam.UI.TeamPosition;
			float minDistSqr = -1f;
			BaseUnit nearestBuilding = null;
			foreach(Building eBuilding in enemyBuildings) {
				if(!UtilGO.isValid(eBuilding)) {
					continue;
				}
				float distSqr = Util2D.SqrDistance2DLogic(mercanaryPos, eBuilding.transform.position);
				if(distSqr < minDistSqr || minDistSqr < 0) {
					nearestBuilding = eBuilding;
					minDistSqr = distSqr;
				}
			}
			return nearestBuilding;
		}

		/// <summary>
		/// Stops at the first selector that yields a target. If all return null, currentTarget
		/// stays null and the next tick tries again.
		/// </summary>
		private void SelectTargetAndAttack() {
			if(targetSelectors == null || mercaneryTeam == null) {
				return;
			}
			BaseUnit nextTarget = null;
			foreach(TargetSelector selector in targetSelectors) {
				if(selector == null) {
					continue;
				}
				nextTarget = selector();
				if(nextTarget != null) {
					currentTarget = nextTarget;
					break;
				}
			}
			if(currentTarget != null) {
				// This subscription lets UnitEventCallback clear the target on death, destruction
				// or an owner change.
				currentTarget.UnitEventCallback += UnitEventCallback;
				mercaneryTeam.ForceAttack(currentTarget);
			}
		}

		void UnitEventCallback (UnitEventInfo eventInfo)
		{
			if(eventInfo.unitEvent == UnitEvent.UnitDead ||
			   eventInfo.unitEvent == UnitEvent.UnitDestroy ||
			   eventInfo.unitEvent == UnitEvent.PlayerOwnerChange) {
				if(currentTarget) {
					// Unsubscribes before clearing, so the handler is not left on a unit that is
					// no longer tracked.
					currentTarget.UnitEventCallback -= UnitEventCallback;
					currentTarget = null;
				}
			}
		}

		/// <summary>
		/// Shared selector signature: takes no arguments and returns a target or null.
		/// </summary>
		private delegate BaseUnit TargetSelector();
	}
}
