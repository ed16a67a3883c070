/*
 * Data record that pairs an invasion level ID with an integer state.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class InvasionLevel
	{
	public InvasionLevel()
	{
	}
	public int id { get; set; }
	public int state { get; set; }
	}
}
