/*
 * Once per interval, sets the unit's tag from the chunk under its current position. The chunk
 * system is looked up lazily each tick until it is found.
 */
using UnityEngine;
namespace valriren
{
	public class UnitCheckOnChunk : PvpSyncBehaviour
	{
		private BaseUnit m_unit;
		private WarOfChunkSys m_wcs;
		public float m_updateInterval = 1f;
		
		// Use this for initialization
		void Start () {
			m_unit = GetComponent<BaseUnit>();
		}
		
		protected override void OnEnable()
		{
			base.OnEnable();
			// The interval is read when the component is enabled, so a later change applies only
			// after it is disabled and enabled again.
			InvokeRepeating("OnUpdate", 0f, m_updateInterval);
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			this.CancelInvoke("OnUpdate");
		}
		
		private void CheckWCS()
		{
			// Once found, the chunk system is cached and not looked up again.
			if(m_wcs)
				return;
			m_wcs = LevelSingleton<WarOfChunkSys>.Instance;
		}
		
		private void OnUpdate()
		{
			CheckWCS();
			if(m_wcs && m_unit)
			{
				m_unit.Tag = UtilExtern.ChunkTag2UnitTag(m_wcs, m_unit.unitTransform.position);
			}
		}
	}

}
