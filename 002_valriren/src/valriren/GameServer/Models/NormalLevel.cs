/*
 * Data record that pairs a normal level ID with its star count.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class NormalLevel
	{
	public NormalLevel()
	{
	}
	public int id { get; set; }
	public int stars { get; set; }
	}
}
