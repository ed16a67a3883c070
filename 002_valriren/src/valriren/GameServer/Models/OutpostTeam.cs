/*
 * Data record for a team at an outpost: leader and team IDs, index, command number, and a route of
 * Unity Vector2 points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class OutpostTeam
	{
	public OutpostTeam()
	{
	}
	public int teamLeaderId { get; set; }
	public int id { get; set; }
	public int index { get; set; }
	public int command { get; set; }
	public List<Vector2> route { get; set; }
	}
}
