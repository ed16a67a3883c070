/*
 * Data record that holds a land ID with amount and storage integers.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class LandResourceInfo
	{
	public LandResourceInfo()
	{
	}
	public int id { get; set; }
	public int amount { get; set; }
	public int storage { get; set; }
	}
}
