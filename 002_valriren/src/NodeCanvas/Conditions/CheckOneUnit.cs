/*
 * Matches units whose id string equals the name of the chosen UnitIDEnum value, UU_Crab by
 * default, and labels itself with the event, id and target number.
 */
using NodeCanvas;
using UnityEngine;
using valriren;

namespace NodeCanvas.Conditions
{
	[Category("#Siege.Mission/Unit")]
	[Name("Check Unit By Id")]
	public class CheckOneUnit : CheckUnit
	{
		public UnitIDEnum unitId = UnitIDEnum.UU_Crab;
		
		protected override bool IsTargetUnit(valriren.BaseUnit unit)
		{
			return unit.id == unitId.ToString();
		}

		override protected string info {
			get {
				return FormatDisplayInfo (eventCheck.ToString (), unitId.ToString (), targetNumber);
			}
		}

		public static string FormatDisplayInfo (string e, string c, int n)
		{
			// The label reads the event, then the unit id in brackets, then >= and the target
			// number.
			return "<color=#008080ff><b>" + e + "</b></color>[<color=#ffa500ff><i>" + c + "</i></color>] >= <color=#00ff00ff><i>"+ n +"</i></color>";
		}
	}
}
