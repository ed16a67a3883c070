/*
 * Mission settings with a target count and the unit event to check, UnitDead by default.
 */
using UnityEngine;

public class MissionUnitConfig : MissionConfig 
{
	public int targetNumber = 0;
	public valriren.UnitEvent eventCheck = valriren.UnitEvent.UnitDead;
}
