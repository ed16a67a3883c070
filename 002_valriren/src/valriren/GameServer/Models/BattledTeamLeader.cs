/*
 * Data record with a team leader's ID and its list of died units, the same shape as
 * AttackedTeamLeader.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class BattledTeamLeader
	{
	public BattledTeamLeader()
	{
	}
	public int id { get; set; }
	public List<TeamLeaderDiedUnit> diedUnits { get; set; }
	}
}
