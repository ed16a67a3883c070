/*
 * Data record for a unit type: ID, level, state and the upgrade start time.
 */
using System;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class UnitInfo
	{
	public UnitInfo()
	{
	}
	public int id { get; set; }
	public int level { get; set; }
	public int state { get; set; }
	public DateTime upgradeStartedAt { get; set; }
	}
}
