/*
 * Drives one category tab of the building list: its toggle, its localized title labels, and a
 * badge with the number of buildings in that category. The tab shows and hides along with the
 * building list panel. When the panel opens for a type, only the tab of that type is checked.
 * Turning a tab on raises the static OnTabChange with its type, so listeners hear only the newly
 * chosen tab. Title labels are gathered once in Awake from the toggle's activate and deactivate
 * objects and retitled on each enable.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
	public class UI_DB_TabButton : MonoBehaviour {
		public GameObject m_tipGO;
		List<UILabel> mTabLabels = new List<UILabel>();
		UILabel mNumberLabel;
		public DefenseBuildingType m_type;
		/// <summary>
		/// Empty default handler so it can be raised without subscribers.
		/// </summary>
		public static Action<DefenseBuildingType> OnTabChange = delegate(DefenseBuildingType obj) {
		};
		UIToggle mToggle;
		UI_Defense mDefenseUI;
		bool mStatus;
		
		void Awake() {
			mToggle = GetComponent<UIToggle>();
			mToggle.value = false;
			mDefenseUI = UI_Defense.Instance;
			if (mDefenseUI) {
				mDefenseUI.m_buildingListPanel.OnBuildingsPanelShow += HandleOnBuildingsPanelShow;
			}
			// Collects each toggled object's child label into mTabLabels, so OnEnable can refresh
			// the titles later.
			UIToggledObjects to = GetComponent<UIToggledObjects>();
			if (to) {
				UpdateToggleObjects(to.activate);
				UpdateToggleObjects(to.deactivate);	
			}
			EventDelegate.Add(mToggle.onChange, OnCheckStatusChange);
		}


		
		void Start ()
		{
		
		}

		void OnEnable() {
			if (DefenseManager.Instance) {
				// The badge shows the count only when it is above zero; its label is looked up
				// once and reused.
				int number = DefenseManager.Instance.GetBuildingNumber(m_type);
				if (mNumberLabel == null) {
					mNumberLabel = m_tipGO.GetComponentInChildren<UILabel>();
				}
				if (number > 0) {
					mNumberLabel.text = number.ToString();
					m_tipGO.SetActive(true);
				}else {
					m_tipGO.SetActive(false);
				}

			}
			UpdateDisplayTitles(mTabLabels);
		}
		
		void OnDestroy() {
			EventDelegate.Remove(mToggle.onChange, OnCheckStatusChange);
			if (mDefenseUI) {
				mDefenseUI.m_buildingListPanel.OnBuildingsPanelShow -= HandleOnBuildingsPanelShow;
			}
		}

		void UpdateToggleObjects(List<GameObject> list) {
			if (list == null)
				return;

			for (int i = 0, imax = list.Count; i < imax; i++) {
				if (list[i]) {
					UILabel ul = list[i].GetComponentInChildren<UILabel>();
					UpdateDisplayTitle(ul);
					// Skips labels already gathered when an object appears in both lists.
					if (!mTabLabels.Contains(ul)) {
						mTabLabels.Add(ul);		
					}
				}
			}
		}

		void UpdateDisplayTitles(List<UILabel> list) {
			if (list == null)
				return;
			for (int i = 0, imax = list.Count; i < imax; i++) {
				if (list[i]) {
					UpdateDisplayTitle(list[i]);
				}
			}
		}

		void UpdateDisplayTitle(UILabel label) {
			if (label == null)
				return;

			// Atk maps to Defense, Res to Resources, and every other type to Funcs.
			if (m_type == DefenseBuildingType.Atk){
				label.text = UtilLocalization.GetDisplayName("Defense");
			}else if (m_type == DefenseBuildingType.Res){
				label.text = UtilLocalization.GetDisplayName("Resources");
			}else {
				label.text = UtilLocalization.GetDisplayName("Funcs");
			}
		}


		void HandleOnBuildingsPanelShow (bool b, DefenseBuildingType type)
		{
			gameObject.SetActive(b);

			if (b) {
				ToogleChanged(type);
			}else {
				//close
				mToggle.optionCanBeNone = true;
				mToggle.value = false;
				mToggle.optionCanBeNone = false;
			}
		}
		
		public void ToogleChanged(DefenseBuildingType type)
		{
			if (m_type == type) {
				mToggle.value = true;
			} else {
				mToggle.value = false;
			}
		}

		/// <summary>
		/// Only a switch to checked is reported; a tab turning off stays silent.
		/// </summary>
		void OnCheckStatusChange() {
			mStatus = mToggle.value;
			if (mStatus) {
				OnTabChange(m_type);
			}
		}
	}
}
