/*
 * Loot that takes its item Value as m_SkillCount through GetValue and destroys its GameObject on
 * Start.
 */
using System;

using UnityEngine;

namespace valriren
{
	public class SkillCountLoot : BaseLoot
	{
		public int m_SkillCount;

		private void addSkillCountTOUser()
		{
			
		}

		// Use this for initialization
		private void Start()
		{
			addSkillCountTOUser();
			
			GameObject.Destroy(this.gameObject);
		}

		public override void GetValue(ref string value)
		{
			// Convert.ToInt32 returns 0 for null and throws FormatException for text that is not a
			// number.
			this.m_SkillCount = Convert.ToInt32(value);
		}
	}
}
