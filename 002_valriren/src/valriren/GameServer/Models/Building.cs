/*
 * Data record for one placed building: ID, index, grid position, state and level, a build start
 * time, a last collect time, and a single storage value alongside a list of storages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class Building
	{
	public Building()
	{
	}
	public int id { get; set; }
	public int index { get; set; }
	public int x { get; set; }
	public int y { get; set; }
	public int state { get; set; }
	public DateTime buildStartAt { get; set; }
	public int level { get; set; }
	public DateTime lastCollect { get; set; }
	public int storage { get; set; }
	public List<int> storages { get; set; }
	}
}
