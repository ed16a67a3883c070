/*
 * Shows one summary row: the kept value as text, an experience gain label shown only for a
 * positive gain, a level-progress slider, and an upgrading marker that hides the gain label.
 */
using valriren;
using UnityEngine;

public class UI_SummaryCmd : MonoBehaviour {
	public UISprite m_portrait;
	public UILabel m_expv;
	public UILabel m_keepv;

	public Transform m_upgrading;
	public UISlider m_lvprogress;
	
	public void setKeep(string keep) {
		m_keepv.text = keep;
	}

	public void setExp(int add, int current, int max) {
		UniLog.Log(string.Format("add, current, max {0}, {1}, {2}", add, current, max));
		m_expv.gameObject.SetActive(add > 0);
		m_expv.text = string.Format("EXP+{0}", add.ToString());
	}

	/// <summary>
	/// Hides the gain label even if setExp already showed it, but a later setExp with a positive
	/// gain shows it again.
	/// </summary>
	public void setUpgrade() {
		m_upgrading.gameObject.SetActive(true);
		m_expv.gameObject.SetActive(false);
	}

	public void setSlider(float val) {
		m_lvprogress.gameObject.SetActive(true);
		m_lvprogress.value = val;
	}
}
