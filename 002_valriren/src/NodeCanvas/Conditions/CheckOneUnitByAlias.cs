/*
 * Matches a unit only when it exists, its id equals the name of the chosen enum value, and its
 * alias equals the alias field exactly.
 */
using NodeCanvas;
using UnityEngine;
using valriren;

namespace NodeCanvas.Conditions
{
	[Name("Check Unit By Alias")]
	[Category("#Siege.Mission/Unit")]
	public class CheckOneUnitByAlias : CheckUnit
	{
		public UnitIDEnum unitId = UnitIDEnum.UU_Crab;
		public string alias;

		protected override bool IsTargetUnit(BaseUnit unit)
		{
			// A null alias field matches only units whose alias is also null, not those with an
			// empty string.
			return unit && unit.id == unitId.ToString () && unit.alias == alias;
		}

		override protected string info {
			get {
				return "<color=#008080ff><b>" + eventCheck.ToString () + "</b></color>[<color=#ffa500ff><i>"+alias+"</i></color>] >= <color=#00ff00ff><i>"+ targetNumber +"</i></color>";
			}
		}
	}
}
