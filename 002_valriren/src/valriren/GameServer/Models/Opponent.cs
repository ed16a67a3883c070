/*
 * Data record for an opponent: its position, a type number, and player and NPC info.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class Opponent
	{
	public Opponent()
	{
	}
	public PositionInfo position { get; set; }
	public int type { get; set; }
	public PlayerInfo player { get; set; }
	public NpcInfo npc { get; set; }
	}
}
