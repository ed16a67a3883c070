/*
 * A wait task built on Action_WaitForUnitEvent whose unit test accepts only the one BaseUnit set
 * in the inspector, compared by reference.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Framework;
using NodeCanvas.Variables;

namespace valriren {
	[Category("#Siege.Level/UI")]
	[Name("Wait For UnitEvent")]
	public class Action_WaitForUnitInSceneEvent : Action_WaitForUnitEvent {


		
		public BaseUnit unit;
		
		protected override string info {
			get {
				if(unit) {
					return "Wait " + eventType.ToString() + ":" + unit.name;
				}
				return "Unit Not Set";
			}
		}
		
		protected override bool CheckUnit(BaseUnit u) {
			// With no unit set, no event ever matches.
			return unit != null && unit == u;
		}
		
	}
}
