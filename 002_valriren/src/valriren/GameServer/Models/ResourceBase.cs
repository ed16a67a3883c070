/*
 * Data record for a resource base: the owner summary, resource type, resource building, defense
 * buildings, a team leader and outpost teams.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class ResourceBase
	{
	public ResourceBase()
	{
	}
	public PlayerInfo owner { get; set; }
	public int resourceType { get; set; }
	public Building resourceBuilding { get; set; }
	public List<Building> defenseBuildings { get; set; }
	public TeamLeader teamLeader { get; set; }
	public List<OutpostTeam> teams { get; set; }
	}
}
