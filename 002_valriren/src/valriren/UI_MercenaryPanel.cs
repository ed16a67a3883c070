/*
 * Keeps a row of mercenary buttons matched to the local player's factories. On Start the panel
 * gathers its buttons and the player's factories, pairs them by index and hides spare buttons. It
 * re-pairs them whenever a factory changes camp. Each button shows its factory's mercenary icon
 * and cost, fills its cooldown mask each frame and starts the mercenary on click.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
	public class UI_MercenaryBtn : MonoBehaviour
	{
		public Building_Factory factory;

		public UISprite icon;
		public UISprite cdMask;
		public UILabel cost;

		public void SetFactory(Building_Factory f)
		{
			factory = f;

			// Without all three widgets only the factory is stored, so clicks still work but
			// nothing is drawn.
			if(icon == null || cost == null || cdMask == null) return;
			if(f.mercenaryPrefab == null)
			{
				icon.spriteName = cdMask.spriteName = string.Empty;
				cost.text = "-";
			}
			else
			{
				icon.spriteName = cdMask.spriteName = "icon_" + f.mercenaryPrefab.unitID.ToString();
				cost.text = f.mercenaryPrefab.debrisCost.ToString();
			}
		}

		public void OnClickBtn()
		{
			if(factory)
			{
				factory.MercaneryStart();
			}
		}

		public void Update()
		{
			if(factory != null && cdMask != null)
			{
				// Inverts the percentage: a value of 0.25 gives a fill of 0.75.
				cdMask.fillAmount = 1f - factory.mercenaryCDPercent;
			}
		}
	}
	
	public class UI_MercenaryPanel : MonoBehaviour 
	{
		UI_MercenaryBtn[] m_mercenaryBtns;
		List<Building_Factory> m_factorys = new List<Building_Factory>();

		void Start()
		{
			// Only buttons active at this moment are found, and this array is kept even as buttons
			// are later hidden.
			m_mercenaryBtns = GetComponentsInChildren<UI_MercenaryBtn>();

			GetPlayerFactorys();
			UpdateMercenaryBtns();
		}

		void OnEnable()
		{
			Building_Factory.FactoryChangeCampCallback += OnFactoryChangeCamp;
		}

		void OnDisable()
		{
			Building_Factory.FactoryChangeCampCallback -= OnFactoryChangeCamp;
		}

		void UpdateMercenaryBtns()
		{
			if( m_mercenaryBtns == null )
				return;
			
			// With 3 factories and 5 buttons, buttons 0 to 2 are shown and 3 to 4 hidden; with 7
			// factories, the last 2 get no button.
			int num = Mathf.Min( m_factorys.Count, m_mercenaryBtns.Length );
			
			for( int i = 0; i < m_mercenaryBtns.Length; ++i )
			{
				UI_MercenaryBtn mBtn = m_mercenaryBtns[i];
				
				if( i >= num )
				{
					mBtn.gameObject.SetActive( false );
				}
				else
				{
					mBtn.gameObject.SetActive( true );
					Building_Factory fact = m_factorys[i];
					mBtn.SetFactory( fact );
				}
			}
		}

		void GetPlayerFactorys()
		{
			m_factorys.Clear ();

			Player player = PlayerManager.localPlayer;

			if(player)
			{
				UnitManager.GetUnitsByTag(player.playerTagStr, ref m_factorys);
			}
		}

		void OnFactoryChangeCamp(Building_Factory factory)
		{
			if(m_factorys.Contains(factory))
			{
				// Removing a factory shifts later factories down one index, so the buttons after
				// it are reassigned.
				m_factorys.Remove(factory);

				UpdateMercenaryBtns();
			}
			else if(factory.playerOwner == PlayerManager.localPlayer)
			{
				m_factorys.Add(factory);

				UpdateMercenaryBtns();
			}
		}
	}
}
