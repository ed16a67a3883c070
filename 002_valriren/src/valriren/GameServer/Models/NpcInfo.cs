/*
 * Data record that wraps a single NPC ID string.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class NpcInfo
	{
	public NpcInfo()
	{
	}
	public string npcId { get; set; }
	}
}
