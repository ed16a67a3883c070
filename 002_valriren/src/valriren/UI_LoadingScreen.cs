/*
 * Loading overlay built from a prefab that survives scene loads. Each enable picks a random unit
 * from a fixed list to fill an intro card, then plays the tween. Hide marks the overlay hidden and
 * replays the tween, whose finish callback HideEnd deactivates and destroys it. HideEnd ignores
 * tween ends that come while not hidden. SetProgress sets the fill sprites and SetProgressPercent
 * sets the label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	public class UI_LoadingScreen : MonoBehaviour
	{
		private const string s_UILoading_Name = "UI Loading";
		private const string s_UILoading_Prefab_Path = "UI/UI Loading";

		
		public GameObject m_loadingBg;
		public UITweener m_tween;
		
		public UILabel m_label;
		public UISprite m_unitTypeSprite;
		public UISprite m_progressSprite;
		public UISprite m_progressSpriteR;

		/// <summary>
		/// Tells the hide tween's end apart from the show tween's end, since both run the same
		/// Play(true).
		/// </summary>
		private bool m_IsHidden;

		public UITexture m_introIconTexture;
		public UISprite m_introTypeSprite;
		public UILabel m_introNameLabel;
		public UILabel m_introDetailLabel;

		protected readonly List<UnitIDEnum> loadingBgUnits = new List<UnitIDEnum>{
			UnitIDEnum.UU_Crab,
			UnitIDEnum.UU_Destroyer,
			UnitIDEnum.UU_Dissimilar,
			UnitIDEnum.UU_Fighter,
			UnitIDEnum.UU_Mitrailleur,
			UnitIDEnum.UU_Repair,
			UnitIDEnum.UU_TrialXmen,
			UnitIDEnum.UU_Chief,
			UnitIDEnum.UU_WallE
		};

		private void OnDestroy()
        {
			
		}

		private void Awake()
		{
			// The finish callback is set once and serves both show and hide.
			if (m_tween)
				m_tween.SetOnFinished(HideEnd);

		}

		private void OnEnable() {
			int count = loadingBgUnits.Count;
			// Draws up to Count random picks, repeats allowed, and stops at the first unit whose
			// texture loads; if every pick fails, the card keeps its old content.
			for (int i = 0; i < count; i++)
			{
				int index = UnityEngine.Random.Range(0, count);
				if (SetUnitInfo(loadingBgUnits[index]))
					break;
			}
			if (m_tween)
			{
				m_IsHidden = false;
				NGUITools.SetActive(m_tween.gameObject, true);
				m_tween.Play(true);
			}
		}
		
		public bool SetUnitInfo(UnitIDEnum unitID)
		{
			// Returns false if any of the needed widgets is missing; m_introTypeSprite is not used
			// here.
			if(m_introIconTexture==null||m_introNameLabel==null||
				m_introDetailLabel==null||m_unitTypeSprite==null)
				return false;
			string unitName = unitID.ToString();
			m_introIconTexture.mainTexture = UtilGO.LoadUnitTexture(unitName);
			if(m_introIconTexture.mainTexture!=null)
			{
				m_introNameLabel.text=UtilLocalization.GetDisplayName(unitName);
				m_introDetailLabel.text=UtilLocalization.GetDisplayDesc(unitName);
				UnitData unitData = UnitData.Get(unitID);
				// Sky == 1 selects "loading_sky"; anything else, including missing data, selects
				// "loading_ground".
				bool isSky = (unitData != null && unitData.Sky == 1);
				m_unitTypeSprite.spriteName = !isSky ? "loading_ground" : "loading_sky";
				return true;
			}
			else
				UniLog.LogWarning(unitName+" icon Texture not found.");
			return false;
		}
		
		public void SetProgress(float v)
		{
			// Each sprite gets half the value, so v = 1 fills each to 0.5.
			if (m_progressSprite)
				m_progressSprite.fillAmount = v/2;
			if (m_progressSpriteR)
				m_progressSpriteR.fillAmount = v/2;
		}

		public void SetProgressPercent(int v)
		{
			if (m_label)
				m_label.text = v+"%";
		}

		public static UI_LoadingScreen Create()
		{
			GameObject uiLoading = UtilGO.Load(s_UILoading_Prefab_Path);
			uiLoading.name = s_UILoading_Name;
			// Kept across scene loads until HideEnd destroys it.
			ObjectExtend.DontDestroyOnLoad(uiLoading);
			return uiLoading.GetComponent<UI_LoadingScreen>() as UI_LoadingScreen;
		}
		
		public void Show()
		{
			m_loadingBg.SetActive(true);
			// If the component was disabled, enabling it runs OnEnable again, which picks a new
			// unit and replays the tween.
			this.enabled=true;
		}
		
		public void Hide()
		{
			m_IsHidden = true;
					
			if (m_tween)
			{
				NGUITools.SetActive(m_tween.gameObject, true);
				m_tween.Play(true);	
			}
			else
			{
				// Without a tween the overlay is removed at once.
				HideEnd();
			}
		}

		public void HideEnd()
		{
			if (m_IsHidden == false)
				return;
			m_loadingBg.SetActive(false);
			this.gameObject.SetActive(false);
			GameObject.Destroy(this.gameObject);
		}
	}
}
