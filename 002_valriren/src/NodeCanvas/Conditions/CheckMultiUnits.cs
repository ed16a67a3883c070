/*
 * Targets any unit whose id or tag appears in a string list, optionally narrowed to units with a
 * given alias. IsTargetUnit is the filter it gives the CheckUnit base.
 */
using System;
using System.Collections.Generic;
using NodeCanvas;
using UnityEngine;
using valriren;

namespace NodeCanvas.Conditions
{
	[Name("Check Multi Units")]
	[Category("#Siege.Mission/Unit")]
	public class CheckMultiUnits : CheckUnit
	{
		public List<string> units = new List<string>();
		public string alias;

		protected override bool IsTargetUnit(valriren.BaseUnit unit)
		{
			bool v = units.Contains(unit.id) || units.Contains (unit.Tag);
			// An empty alias means no alias filter; otherwise both a list match and an exact alias
			// match are required.
			if (String.IsNullOrEmpty(alias)){
				return v;
			}
			return v && alias.Equals(unit.alias);
		}

		override protected string info {
			get {
				// Lists the entries one per line in the label, or shows nothing when the list is
				// empty.
				return (units == null || units.Count <= 0) ? string.Empty : FormatDisplayInfo (eventCheck.ToString (), string.Join ("\n", units.ToArray ()), targetNumber);
			}
		}

		public static string FormatDisplayInfo (string e, string c, int n)
		{
			return "<color=#008080ff><b>" + e + "</b></color> >= <color=#00ff00ff><i>"+ n+"</i></color>\n<color=#ffa500ff><i>" + c + "</i></color>";
		}
	}
}
