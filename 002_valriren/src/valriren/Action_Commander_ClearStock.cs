/*
 * Action node that asks the commander to clear its unit stock, its building stock or both
 * according to two flags. It fails at once when canExecute is false.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren {
	/// <summary>
	/// 降低库存
	/// </summary>
	[Name("ClearStock")]
	[Category("#Siege.Commander")]
	public class Action_Commander_ClearStock : CommanderActionTask {
		
		public bool ClearUnitStock = true;
		public bool ClearBuildingStock = true;

		protected override string commandInfo {
			get {
				// Shows each flag as Yes or No on its own line.
				return string.Format("ClearUnitStock [{0}]\nClearBuildingStock [{1}]", 
				                      ClearUnitStock ? "Yes" : "No",
				                      ClearBuildingStock ? "Yes" : "No");
			}
		}

		protected override string commandName {
			get {
				return "ClearStock";
			}
		}

		protected override string OnInit() {
			return base.OnInit();
		}

		protected override void OnExecute() {
			if(!canExecute) {
				EndAction(false);
				return;
			}

			base.OnExecute();

			// With no commander, nothing is cleared but the action still ends without the failure
			// flag.
			if(aiCommander) {
				aiCommander.ClearStock(ClearUnitStock, ClearBuildingStock);
			}

			EndAction();
		}
	}
}
