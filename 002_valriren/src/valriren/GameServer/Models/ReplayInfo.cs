/*
 * Data record for one replay: attacker and defender IDs and names, the replay ID, an integer time,
 * whether the attacker won, and the resources gained.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class ReplayInfo
	{
    public ReplayInfo()
    {
    }
		public string attackerId { get; set; }
		public string attackerName { get; set; }
		public string defenseId { get; set; }
		public string defenseName { get; set; }
		public string replayId { get; set; }
		public int time { get; set; }
		public bool attackerWon { get; set; }
		public List<int> resourceGained { get; set; }
	}
}
