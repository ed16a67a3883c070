/*
 * Base class for building buttons that show gold and tech requirements. Awake finds child sprites
 * named gold, tech and icon, the labels under gold and tech, and symbolSprite under tech, then
 * calls the OnAwake hook. Subclasses fill mCheckGold and mCheckTech and call UpdateUI. UpdateUI
 * writes each required amount, colours it with m_YesColor or m_NoColor by its result, and shows
 * the gold and tech groups only when their check validates. OnEnable calls BindBuilding, and
 * OnDisable clears mBuilding.
 */
using UnityEngine;

namespace valriren
{
	/// <summary>
	/// display the icons and check value.
	/// </summary>
	public class UI_ButtonBuilding : MonoBehaviour
	{
		public UI_ButtonBuilding(){}
		protected UnityEngine.Color m_YesColor = UnityEngine.Color.black;
		protected UnityEngine.Color m_NoColor = UnityEngine.Color.black;
		
		public void SetColors(Color yesColor, Color noColor)
		{
			m_YesColor = yesColor;
			m_NoColor = noColor;
		}

		protected UISprite m_iconSprite;
		protected UISprite m_symbolSprite;
		protected UILabel m_goldLabel;
		protected UILabel m_TechLabel;
		
		protected GameObject mTechGO;
		protected GameObject mGoldGO;
		
		void Awake()
		{
			// If no child named "gold" is found, mGoldGO and m_goldLabel stay null.
			UISprite sp = UtilExtern.GetComponentInChildrenByName<UISprite>(gameObject, "gold", false);
			if (sp)
			{
				mGoldGO = sp.gameObject;
				m_goldLabel = sp.GetComponentInChildren<UILabel>();
			}
			
			sp = UtilExtern.GetComponentInChildrenByName<UISprite>(gameObject, "tech", false);
			if (sp)
			{
				mTechGO = sp.gameObject;
				m_TechLabel = sp.GetComponentInChildren<UILabel>();
				m_symbolSprite = UtilExtern.GetComponentInChildrenByName<UISprite>(mTechGO, "symbolSprite", false);
			}
			
			m_iconSprite = UtilExtern.GetComponentInChildrenByName<UISprite>(gameObject, "icon", false);
			
			OnAwake();
		}
		
		void OnEnable()
		{
			BindBuilding();
		}
		
		void OnDisable()
		{
			mBuilding = null;
		}
		
		protected UIUpgradeCondition mCheckGold = new UIUpgradeCondition();
		protected UIUpgradeCondition mCheckTech = new UIUpgradeCondition();
		protected Building mBuilding;
		
		protected void UpdateUI()
		{
			if (mCheckGold.validate)
			{
				UpdateLabel(m_goldLabel, mCheckGold.required.ToString(), mCheckGold.result);
			}
			if (mCheckTech.validate)
			{
				UpdateLabel(m_TechLabel, mCheckTech.required.ToString(), mCheckTech.result);
			}
			// The XOR changes activity only when the group's state differs from its validate flag.
			if (mTechGO.activeSelf ^ mCheckTech.validate)
			{
				mTechGO.SetActive(mCheckTech.validate);
			}
			if (mGoldGO.activeSelf ^ mCheckGold.validate)
			{
				mGoldGO.SetActive(mCheckGold.validate);
			}
		}
		
		protected virtual void BindBuilding()
		{}
		
		protected virtual void OnAwake()
		{}
		
		public void SetManager(UI_PopBuildingUpgrade m)
		{
			mBuildManager = m;
		}
		
		protected UI_PopBuildingUpgrade mBuildManager;
		
		protected void UpdateLabel(UILabel lab, string s, bool bYes)
		{
			if (null == lab)
			{
				return;
			}
			lab.text = s;
			if (bYes)
			{
				// The tech symbol sprite is recoloured along with whichever label is passed,
				// including the gold label.
				m_symbolSprite.color =  m_YesColor;
				lab.color = m_YesColor;
			}
			else
			{
				m_symbolSprite.color =  m_NoColor;
				lab.color = m_NoColor;
			}
		}
		
		protected void UpdateIcon(bool bYes)
		{
			// The icon is white when the condition holds and black otherwise.
			m_iconSprite.color = bYes ? Color.white : Color.black;
		}
	}//class UI_ButtonBuilding
}
