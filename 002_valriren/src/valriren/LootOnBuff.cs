/*
 * Every RealUpdate scans this object's Buff components and drops the loot once one has an idString
 * equal to m_buffName.
 */
using UnityEngine;

namespace valriren
{
	public class LootOnBuff : LootComponet
	{
		public string m_buffName;

		protected override void RealUpdate()
		{
			var buffs = GetComponents<Buff>();
			foreach (var b in buffs)
			{
				if (b.idString == m_buffName)
				{
					CreateLoot();
					break;
				}
			}
		}
	}
}
