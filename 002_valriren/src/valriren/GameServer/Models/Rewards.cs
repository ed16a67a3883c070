/*
 * Reward record used by attack and defence messages: a resource list, medals, team leader
 * experience and diamonds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class Rewards
	{
	public Rewards()
	{
	}
	public List<int> resources { get; set; }
	public int medal { get; set; }
	public int teamLeaderExp { get; set; }
	public int diamond { get; set; }
	}
}
