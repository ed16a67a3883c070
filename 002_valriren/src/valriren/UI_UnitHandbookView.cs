/*
 * Shows the name and description of the unit or skill chosen in the handbook, holding only one
 * entry at a time.
 */
using UnityEngine;
using valriren;

namespace valriren
{
public class UI_UnitHandbookView : UI_EquipTo
{
	public UILabel m_nameLabel;
	public UILabel m_detailLabel;
	public UITexture m_iconTexture;

	/// <summary>
	/// Taking up the entry already held is refused; any other entry first takes down the current
	/// one, so the view never holds two.
	/// </summary>
	public override bool Takeup (UI_EquipFrom f, UI_EquipManager m)
	{
		if (m_from == f)
			return false;
		
		if (m_from != null)
		{
			base.Takedown(m_from);
		}

		return base.Takeup(f, m);
	}

	/// <summary>
	/// The current entry cannot be taken down directly; it is only replaced through Takeup.
	/// </summary>
	public override bool Takedown (UI_EquipFrom f)
	{
		if (f == m_from)
			return false;

		return base.Takedown (f);
	}

	public override void SetValue (string s, UI_EquipManager m)
	{
		base.SetValue (s, m);
		if (m == null) {
			m_nameLabel.text = string.Empty;
			m_detailLabel.text = string.Empty;
			return;
		}

		// The value is tried as a unit ID first, which shows its texture and hides the button.
		// Failing that, it is tried as a skill ID, which shows the button instead.
		UnitIDEnum unit = s.ToEnum<UnitIDEnum>();
		if (unit != UnitIDEnum.Null)
		{
			m_nameLabel.text = unit.GetDisplayName();
			m_detailLabel.text = unit.GetDisplayDesc();
			m_iconTexture.mainTexture = UtilGO.LoadUnitTexture(unit.ToString());

			mButton.gameObject.SetActive(false);
			m_iconTexture.enabled = true;
		}
		else
		{
			SkillIDEnum skill = s.ToEnum<SkillIDEnum>();
			if (skill != SkillIDEnum.Null)
			{
				m_nameLabel.text = skill.GetDisplayName();
				m_detailLabel.text = skill.GetDisplayDesc();

				mButton.gameObject.SetActive(true);
				m_iconTexture.enabled = false;
			}
		}
		// Afterwards the button and collider are switched off, so the view only displays and does
		// not respond to clicks.
		if (mButton)
			mButton.enabled = false;
		if (mCollider)
			mCollider.enabled = false;
	}
}
}
