/*
 * Data record for a battle result: a string ID named idSameAsReplayId, read and win flags, the
 * opponent's ID and level, and the units lost. The constructor sets both flags to false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class BattleMessage
	{
	public BattleMessage()
	{
		isRead = false;
		isWon = false;
	}
	public string idSameAsReplayId { get; set; }
	public bool isRead { get; set; }
	public bool isWon { get; set; }
	public string oppositeId { get; set; }
	public int oppositeLevel { get; set; }
	public List<TeamLeaderDiedUnit> lostUnits { get; set; }
	}
}
