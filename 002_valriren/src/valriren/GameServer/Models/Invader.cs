/*
 * Data record for an invader: type and subtype numbers, the invasion time and medals lost, plus a
 * PlayerInfo, a DynamicNpc and a resource base ID string.
 */
using System;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class Invader
	{
	public Invader()
	{
	}
	public int type { get; set; }
	public int subType { get; set; }
	public DateTime invasionTime { get; set; }
	public int medalsLost { get; set; }
	public PlayerInfo player { get; set; }
	public DynamicNpc dynamicNpc { get; set; }
	public string resourceBaseId { get; set; }
	}
}
