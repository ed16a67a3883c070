/*
 * Data record for an attack against the player: replay link, the attacker's ID, level and name,
 * enemy team units killed, rewards and resources lost. The constructor sets isRead and isWon to
 * false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class DefenceMessage
	{
	public DefenceMessage()
	{
		isRead = false;
		isWon = false;
	}
	public int id { get; set; }
	public string replayId { get; set; }
	public bool isRead { get; set; }
	public bool isWon { get; set; }
	public string attackerId { get; set; }
	public int attackerLevel { get; set; }
	public string attackerName { get; set; }
	public List<BattledTeamLeader> killedTeamUnits { get; set; }
	public Rewards reward { get; set; }
	public List<int> lostResources { get; set; }
	}
}
