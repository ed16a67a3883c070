/*
 * A Tower that reports itself as the LE_Empowerment element.
 */
using UnityEngine;
using valriren;

namespace valriren
{
	public class ElementEmpowerment : Tower
	{
		public override UnitIDEnum unitID
		{
			get
			{
				return UnitIDEnum.LE_Empowerment;
			}
		}
	}
}
