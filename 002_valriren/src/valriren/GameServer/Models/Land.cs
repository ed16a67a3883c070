/*
 * Data record for one land tile, with its state, an invader, a free village, a resource base and
 * storage. The constructor starts isScouted as false and isNew as true.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class Land
	{
	public Land()
	{
		isScouted = false;
		isNew = true;
	}
	public int id { get; set; }
	public int state { get; set; }
	public Invader invader { get; set; }
	public FreeVillage freeVillage { get; set; }
	public ResourceBase resourceBase { get; set; }
	public int storage { get; set; }
	public bool isScouted { get; set; }
	public bool isNew { get; set; }
	}
}
