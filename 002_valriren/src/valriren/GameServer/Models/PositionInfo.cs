/*
 * Data record that wraps a single position ID string.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class PositionInfo
	{
	public PositionInfo()
	{
	}
	public string positionId { get; set; }
	}
}
