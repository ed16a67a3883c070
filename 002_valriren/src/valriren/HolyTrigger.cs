/*
 * A StriveTrigger_ByAmount that counts only units whose IDs are in m_UnitIdList. It accepts every
 * unit when the list is null or empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren {
	public class HolyTrigger : StriveTrigger_ByAmount {
		public List<UnitIDEnum> m_UnitIdList = new List<UnitIDEnum>();
		protected override bool IsValidUnit(BaseUnit u) {
			if(m_UnitIdList == null || m_UnitIdList.Count < 1) {
				return true;
			}
			return m_UnitIdList.Contains(u.unitID);
		}
		
		
		public void Clear() {
			if(m_progressbar) {
				m_progressbar.gameObject.SetActive(false);
				m_progressbar.Value = 0.5f;
			}
		}
	}
}
