/*
 * Data record that groups the list of normal levels and the list of invasion levels.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class Levels
	{
	public Levels()
	{
	}
	public List<NormalLevel> normal { get; set; }
	public List<InvasionLevel> invasions { get; set; }
	}
}
