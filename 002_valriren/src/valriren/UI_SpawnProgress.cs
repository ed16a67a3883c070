/*
 * Shows the spawn progress of the Building_Factory above this object. The bar is visible only
 * while the factory is visible and spawning, and its value follows unitSpawnProgress. Without a
 * factory parent the object destroys itself in Awake; player-owned factories get a red bar, and
 * the thumb shows the mercenary unit's sprite.
 */
using UnityEngine;

namespace valriren
{
	public class UI_SpawnProgress : MonoBehaviour 
	{
        public UI_tk2dProgressbar m_progressbar;
        public tk2dSlicedSprite m_thumb;

		private GameObject mProgressGO;

		private Building_Factory factory;
		void Awake()
		{
			factory = GetComponentInParent<Building_Factory>();
            if (factory == null)
			{
                Destroy(gameObject);
                return;
            }

			if (m_progressbar)
			{
				mProgressGO = m_progressbar.gameObject;
				if (factory.playerOwner)
					m_progressbar.slicedSpriteBar.color = Color.red;
				if (m_thumb)
					m_thumb.SetSprite(((UnitIDEnum)factory.mercenaryID).ToString());
			}
		}
				
		void Update () 
		{
			// If m_progressbar was unset, mProgressGO was never assigned, so this guard also
			// protects SetActive.
			if(factory == null || m_progressbar == null) return;

			bool shouldShow = factory.IsVisible && factory.isSpawning;
			mProgressGO.SetActive(shouldShow);
			m_progressbar.Value = factory.unitSpawnProgress;
		}
	}
}
