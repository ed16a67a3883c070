/*
 * On Start, raises the maxPopulation of the local player's base building SpawnUnitComponent by
 * m_number. It announces the amount through OnPopulationLoot and destroys its GameObject.
 */
using System;

using UnityEngine;

namespace valriren
{
	public class PopulationLoot : BaseLoot
	{
		public static Action<int> OnPopulationLoot = new Action<int>(a => {});
		
		public int m_number;

		private SpawnUnitComponent m_spwan;

		// Use this for initialization
		private void Start()
		{
			Check();

			if (m_spwan != null)
			{
				m_spwan.maxPopulation += m_number;
				
				OnPopulationLoot(m_number);
			}
			
			GameObject.Destroy(this.gameObject);
		}

		/// <summary>
		/// A missing player or base building leaves m_spwan null, so Start skips both the bonus and
		/// the event.
		/// </summary>
		private void Check()
		{
			if (m_spwan != null)
			{
				return;
			}
			
			var player = PlayerManager.localPlayer;
			if (player == null)
			{
				return;
			}
			
			var building = player.baseBuilding;
			if (building == null)
			{
				return;
			}
			
			m_spwan = building.GetComponent<SpawnUnitComponent>();
		}
	}
}
