using UnityEngine;
using System;
using NodeCanvas;
using NodeCanvas.Framework;
using NodeCanvas.Variables;

namespace valriren {
	[Category("#Siege.Level/UI")]
	[Name("Wait For Unit Event By ID ")]
	public class Action_WaitForUnitIDEvent : Action_WaitForUnitEvent {


		protected override string info {
			get {
				return "Wait " + eventType.ToString() + ":" + unitID;
			}
		}
		
		public UnitIDEnum unitID = UnitIDEnum.UU_Mitrailleur;
		public int number = 1;
		int current = 0;
		string strUnitId = string.Empty;

		protected override string OnInit() {
			strUnitId = unitID.ToString();
			current = 0;
			return base.OnInit();
		}

		protected override void OnExecute() {
			current = 0;
			base.OnExecute();
		}
		
		
		/// <summary>
		/// Every matching unit event adds one to the count, and the count is cleared each time
		/// the task starts, so with number = 3 the third matching event completes the wait.
		/// </summary>
		protected override bool CheckUnit(BaseUnit u) {
			if(!string.IsNullOrEmpty(strUnitId) && strUnitId.Equals(u.id)) {
				current++;  
			}
			return current >= number;
		}
		
	}
}
