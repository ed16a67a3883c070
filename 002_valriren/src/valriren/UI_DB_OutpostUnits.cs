/*
 * Fills unit slots from a leader's members in order: slot i shows member i, and slots past the
 * member count (or every slot for a null leader) are hidden.
 */
using UnityEngine;
namespace valriren {
	public class UI_DB_OutpostUnits : MonoBehaviour {
		public UI_DB_OutpostUnitItem[] m_units;
		public void Show(TeamLeader tl) {
			int m = m_units.Length;
			if (tl == null) {
				for (int i = 0; i < m; i++) {
					m_units[i].Hide();
				}
			}else {
				var members = tl.members;
				int c = members.Count;
				for (int i = 0; i < m; i++) {
					if (i >= c) {
						m_units[i].Hide();
					}else {
						m_units[i].Show(members[i].unitID, members[i].currentNumber);
					}
				}
				
			}

		}
	}
}
