/*
 * Base info panel inside the upgrade dialog. SetUIValues does nothing by default. CheckLevelLimit
 * shows a tip and returns true when DefenseManager reports a limit. CheckUpgradeLimit returns the
 * same message, or null when there is no limit, so the caller can swap to the tip view.
 */
using UnityEngine;

using valriren.UI.Framework;

namespace valriren.UI.Defense
{
	public class UI_DBAlertUpgradeInfo : MonoBehaviour
	{
		public UILabel m_hpLabel;
		public UISlider m_hpSlider;
		public UILabel m_timeLabel;

		public virtual void SetUIValues(BaseUnit b)
		{
		}

		public virtual bool CheckLevelLimit(UnitIDEnum id, int level)
		{
			if(DefenseManager.Instance.CheckLevelLimit(id,level) == true)
			{			
				UIAlert.ShowTip("不能升级", string.Format(UtilLocalization.GetDisplayName("CmdCenterLevelLimited"), level), AlertStyle.Normal);
				return true;
			}
			return false;
		}

		public virtual string CheckUpgradeLimit(UnitIDEnum id, int level)
		{
			if(DefenseManager.Instance.CheckLevelLimit(id,level) == true)
			{			
				return string.Format(UtilLocalization.GetDisplayName("CmdCenterLevelLimited"), level);
			}
			return null;
		}
	}
}
