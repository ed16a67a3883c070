/*
 * Opening path: resolve the defense UI if unset, let subclasses fill values, then animate in.
 */
using UnityEngine;

namespace valriren {
	public class UI_DB_PopModal : UI_DB_PopModalBase {
		public virtual void Show() {
			if (mDefenseUI == null) {
				mDefenseUI = UI_Defense.Instance;
			}
			SetUIValues();
			ShowUI();
		}

		protected virtual void SetUIValues() {

		}
	}
}
