/*
 * Data record for a player skill: ID, level, state and the upgrade start time.
 */
using System;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class PlayerSkillInfo
	{
	public PlayerSkillInfo()
	{
	}
	public int id { get; set; }
	public int level { get; set; }
	public int state { get; set; }
	public DateTime upgradeStartedAt { get; set; }
	}
}
