/*
 * Market dialog that switches among purchase panels and passes OK, cancel and exit presses on to
 * static events. Sell and purchase methods hide all panels, then show one, ignoring their id.
 * PurchaseVitality shows its panel without hiding the others.
 */
using System;
using UnityEngine;

namespace valriren
{
	public class UI_Market : MonoBehaviour {
		public GameObject m_SellDiamond;			//钻石出售
		public GameObject m_InternalPurchase;
		public GameObject m_SkillPurchase;			//技能
		public GameObject m_VitalityPurchase;		//体力
		public GameObject m_LevelPurchase;			//关卡
		
		void Update () 
		{

		}

        private void disableAll()
        {
			m_SkillPurchase.SetActive(false);
			m_VitalityPurchase.SetActive(false);
			m_LevelPurchase.SetActive(false);
			m_InternalPurchase.SetActive(false);
			m_SellDiamond.SetActive(false);
		}

		public void SellDiamond(int id)
		{
			disableAll();
			m_SellDiamond.SetActive(true);
		}
		
		public void PurchaseSkill(int id)
		{
			disableAll();
			m_SkillPurchase.SetActive(true);
		}
		
		public void PurchaseLevel(int id)
		{
			disableAll();
			m_LevelPurchase.SetActive(true);
		}

		public void PurchaseVitality(int id)
		{
			m_VitalityPurchase.SetActive(true);
		}
		/// <summary>
		/// These static events are shared by all instances. OnOK, OnCancel and OnExit invoke them
		/// directly, so each needs a subscriber when its button is pressed.
		/// </summary>
		public static event Action OnDLGCancel;
		public static event Action OnDLGOK;
		public static event Action OnDLGExit;
		public void OnOK()
        {
			UniLog.Log("OnOk!!!!!!");
			OnDLGOK();
		}

		public void OnCancel()
		{
			UniLog.Log("OnCancel!!!!!!");
			OnDLGCancel();
		}

		public void OnExit()
		{
			UniLog.Log("OnExit!!!!!!");
			OnDLGExit();
		}
	}
}
