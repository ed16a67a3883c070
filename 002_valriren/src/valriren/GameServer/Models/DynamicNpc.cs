/*
 * Data record with five integers for a dynamic NPC: seed, race, level, strength and template ID.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class DynamicNpc
	{
	public DynamicNpc()
	{
	}
	public int seed { get; set; }
	public int race { get; set; }
	public int level { get; set; }
	public int strength { get; set; }
	public int templateId { get; set; }
	}
}
