/*
 * Data record that holds a land ID, its storage amount and its last collection time.
 */
using System;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class LandResourceCollectionInfo
	{
	public LandResourceCollectionInfo()
	{
	}
	public int id { get; set; }
	public int storage { get; set; }
	public DateTime lastCollectionTime { get; set; }
	}
}
