/*
 * Commands one AI team against the enemy. Every valid friendly Unit that is created or changes
 * camp after the first second joins the same team. Each AI tick picks the first valid enemy unit,
 * or else the first valid building, and orders a move-attack to its position. The order is
 * re-issued only when the target drifts far from the last commanded spot.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren {
	public class AI_PveCommander : BaseCommander {
		
		protected BaseUnit currentTarget;
		protected Team aiTeam;

		protected Vector3 preTargetPosition = Vector3.zero;
		private bool aiEnable = false;

		/// <summary>
		/// Example: ordered at (0,0), a target now at (150,150) is about 212 away, which is above
		/// 200, so a new order goes out.
		/// </summary>
		protected float reCommandDistance = 200f;

		protected override void UpdateAI () {
			base.UpdateAI ();
			if(player == null || enemyPlayer == null || !aiEnable) {
			   return;
			}
			if(aiTeam == null) {
				currentTarget = null;
				return;
			}
			if(!isValidEnemy(currentTarget)) {
				currentTarget = SelectTarget();
				if(isValidEnemy(currentTarget)) {
					preTargetPosition = currentTarget.transform.position;
					aiTeam.Command(new TeamCommand_MoveAttack(preTargetPosition));
				}
			} else {
				if(Util2D.Distance2DLogic(currentTarget.transform.position, preTargetPosition) > reCommandDistance) {
					preTargetPosition = currentTarget.transform.position;
					aiTeam.Command(new TeamCommand_MoveAttack(preTargetPosition));
				}
			}
		}

		/// <summary>
		/// Replaces the base setup without calling InitUnits, so units that exist before this call
		/// are not tracked. aiEnable gates updates and new units until this runs.
		/// </summary>
		public override void Initialize() {
			InitPlayer();
			UnitManager.OnUnitEventCallback += UnitEventCallback;
			aiEnable = true;
		}
		
		/// <summary>
		/// Picks by list order, not by distance.
		/// </summary>
		private BaseUnit SelectTarget() {
			if(player == null || enemyPlayer == null) {
				return null;
			}
			List<Unit> enemyUnits = enemyPlayer.playerUnits;
			foreach(Unit u in enemyUnits) {
				if(isValidEnemy(u)) {
					return u;
				}
			}
			List<Building> enemyBuildings = enemyPlayer.playerBuildings;
			foreach(Building eBuilding in enemyBuildings) {
				if(isValidEnemy(eBuilding)) {
					return eBuilding;
				}
			}
			return null;
		}

		protected override void OnUnitCreate (BaseUnit u) {
			base.OnUnitCreate (u);
			HandleNewUnit(u);
		}

		protected override void OnUnitCampChange (BaseUnit u)
		{
			base.OnUnitCampChange (u);
			HandleNewUnit(u);
		}

		protected void HandleNewUnit(BaseUnit u) {
			// Units that appear within the first second after level load are ignored.
			if(PvpTime.timeSinceLevelLoad < 1f || !aiEnable) {
				return;
			}
			if(player == null || !isValidFriend(u) || !(u is Unit)) {
				return;
			}
			if(aiTeam == null) {
				aiTeam = player.teamManager.CreateTeam(u as Unit);
			} else {
				aiTeam.AddUnit(u as Unit);
			}
		}
	}
}
