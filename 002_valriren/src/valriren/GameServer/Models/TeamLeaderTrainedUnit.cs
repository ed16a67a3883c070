/*
 * Data record that pairs a trained unit ID with its count.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class TeamLeaderTrainedUnit
	{
	public TeamLeaderTrainedUnit()
	{
	}
	public int id { get; set; }
	public int count { get; set; }
	}
}
