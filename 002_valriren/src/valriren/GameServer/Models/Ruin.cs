/*
 * Data record that gives a ruin's ID and its x and y position.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class Ruin
	{
	public Ruin()
	{
	}
	public int id { get; set; }
	public int x { get; set; }
	public int y { get; set; }
	}
}
