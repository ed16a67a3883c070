/*
 * Data record that pairs a queued unit ID with its training finish time.
 */
using System;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class TeamLeaderQueuedUnit
	{
	public TeamLeaderQueuedUnit()
	{
	}
	public int id { get; set; }
	public DateTime trainingFinishAt { get; set; }
	}
}
