/*
 * Data record for one base: its ID plus lists of buildings, ruins and outpost teams.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class Base
	{
	public Base()
	{
	}
	public int baseId { get; set; }
	public List<Building> buildings { get; set; }
	public List<Ruin> ruins { get; set; }
	public List<OutpostTeam> teams { get; set; }
	}
}
