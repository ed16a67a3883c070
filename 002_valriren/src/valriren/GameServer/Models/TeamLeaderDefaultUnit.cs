/*
 * Data record that pairs a unit ID with a default count; ChangeDefaultUnitsRequest sends lists of
 * it.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class TeamLeaderDefaultUnit
	{
	public TeamLeaderDefaultUnit()
	{
	}
	public int id { get; set; }
	public int count { get; set; }
	}
}
