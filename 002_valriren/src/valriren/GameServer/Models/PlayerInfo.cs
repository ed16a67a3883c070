/*
 * Summary of another player: ID, name, level, medal count and an index ID string.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class PlayerInfo
	{
	public PlayerInfo()
	{
	}
	public string playerId { get; set; }
	public string name { get; set; }
	public int level { get; set; }
	public int medal { get; set; }
	public string indexId { get; set; }
	}
}
