/*
 * Data record for a trap: ID, level, state and the upgrade start time.
 */
using System;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class TrapInfo
	{
	public TrapInfo()
	{
	}
	public int id { get; set; }
	public int level { get; set; }
	public int state { get; set; }
	public DateTime upgradeStartedAt { get; set; }
	}
}
