/*
 * Data record that pairs a resource type number with one Building.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class FreeVillage
	{
	public FreeVillage()
	{
	}
	public int resourceType { get; set; }
	public Building building { get; set; }
	}
}
