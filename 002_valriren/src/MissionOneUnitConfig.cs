/*
 * Unit mission settings that add a unit id-or-tag string and a unit name.
 */
using UnityEngine;

public class MissionOneUnitConfig : MissionUnitConfig 
{
	public string unitIdOrTag = string.Empty;
	public string unitName = string.Empty;
}
