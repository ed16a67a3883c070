/*
 * Declares a unit component type that adds no members of its own.
 */
using UnityEngine;

namespace valriren
{
	public class BuildingFoundationSupplyComponent : BaseUnitComponent {
	}
}
