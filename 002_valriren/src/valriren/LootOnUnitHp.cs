/*
 * Every RealUpdate compares the sibling BattleComponent's hpPercent with m_percent using
 * m_hpCompare. It drops the loot once the check passes; for example, LessOrEqual with 0.5 fires at
 * or below 0.5.
 */
using UnityEngine;

namespace valriren
{
	public class LootOnUnitHp : LootComponet
	{
		[Range(0, 1f)]
		public float
			m_percent;

		BattleComponent m_battle;

		public SiegeCompratisonTypes m_hpCompare = SiegeCompratisonTypes.LessOrEqual;
		
		private void Start()
		{
			m_battle = GetComponent<BattleComponent> ();
		}

        protected override void RealUpdate()
        {
			if (m_battle == null)
			{
				return;
			}

			if (SiegeCompratison.Check(m_hpCompare, m_battle.hpPercent, m_percent))
			{
				CreateLoot ();
			}
        }
    }
}
