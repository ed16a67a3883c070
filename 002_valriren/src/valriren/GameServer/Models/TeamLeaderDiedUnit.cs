/*
 * Data record that gives a unit ID, how many died, and the level.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class TeamLeaderDiedUnit
	{
	public TeamLeaderDiedUnit()
	{
	}
	public int id { get; set; }
	public int count { get; set; }
	public int level { get; set; }
	}
}
