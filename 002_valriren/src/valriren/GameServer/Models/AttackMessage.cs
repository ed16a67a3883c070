/*
 * Data record for an attack the player made: its ID and replay link, the defender's details or a
 * dynamic NPC, the land, losses per team leader, and rewards. The constructor sets isRead and
 * isWon to false, which are already their bool defaults.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class AttackMessage
	{
	public AttackMessage()
	{
		isRead = false;
		isWon = false;
	}
	public int id { get; set; }
	public string replayId { get; set; }
	public bool isRead { get; set; }
	public bool isWon { get; set; }
	public string defencerId { get; set; }
	public int defencerLevel { get; set; }
	public string defencerName { get; set; }
	public DynamicNpc dynamicNpc { get; set; }
	public int landId { get; set; }
	public List<BattledTeamLeader> lostTeamUnits { get; set; }
	public Rewards reward { get; set; }
	}
}
