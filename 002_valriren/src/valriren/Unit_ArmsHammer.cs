/*
 * Declares a unit kind that adds nothing to Unit beyond reporting its own unit ID.
 */
using UnityEngine;

namespace valriren
{
	public class Unit_ArmsHammer : Unit
	{
        public Unit_ArmsHammer()
            : base()
        {
        }

		public override UnitIDEnum unitID
		{
			get
			{
				return UnitIDEnum.NU_Hammer;
			}
		}
	}
}
