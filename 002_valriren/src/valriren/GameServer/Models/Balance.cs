/*
 * Data record with a diamond count and a list of resource amounts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class Balance
	{
	public Balance()
	{
	}
	public int diamond { get; set; }
	public List<int> resources { get; set; }
	}
}
