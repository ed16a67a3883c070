/*
 * Data record that pairs a building's ID and index with a float hit-point value.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class AttackedBuilding
	{
	public AttackedBuilding()
	{
	}
	public int id { get; set; }
	public int index { get; set; }
	public float hp { get; set; }
	}
}
