/*
 * Data record that holds a team leader's ID and the list of its died units.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class AttackedTeamLeader
	{
	public AttackedTeamLeader()
	{
	}
	public int id { get; set; }
	public List<TeamLeaderDiedUnit> diedUnits { get; set; }
	}
}
