/*
 * A Building that needs a BattleComponent and reports the NS_RefineryMedium unit id.
 */
using UnityEngine;
using valriren;

namespace valriren
{
	[RequireComponent(typeof(BattleComponent))]
	public class GoldMine : Building
	{
		public override UnitIDEnum unitID
		{
			get
			{
				return UnitIDEnum.NS_RefineryMedium;
			}
		}
	}
}
