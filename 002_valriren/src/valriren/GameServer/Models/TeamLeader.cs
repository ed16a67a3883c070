/*
 * Data record for a team leader: ID, experience, level, state and upgrade start time, plus three
 * unit lists for trained units, queued units with finish times, and default units.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class TeamLeader
	{
	public TeamLeader()
	{
	}
	public int id { get; set; }
	public int exp { get; set; }
	public int level { get; set; }
	public int state { get; set; }
	public DateTime upgradeStartedAt { get; set; }
	public List<TeamLeaderTrainedUnit> trainedUnits { get; set; }
	public List<TeamLeaderQueuedUnit> queuedUnits { get; set; }
	public List<TeamLeaderDefaultUnit> defaultUnits { get; set; }
	}
}
