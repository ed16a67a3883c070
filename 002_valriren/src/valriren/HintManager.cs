/*
 * Adds hint markers to units, traps and target areas. A marker is put on the object itself and,
 * when asked for and a minimap exists, also drawn as an icon on the minimap. Start finds the
 * minimap and subscribes to unit events. Update fires PlayFocusAnim after 30 seconds pass with no
 * unit dying or being destroyed.
 */
using UnityEngine;
using System;

namespace valriren
{
	public class HintManager : LevelSingleton<HintManager>
	{
		public UI_MiniMap m_miniMapUI;
        /// <summary>
        /// Starts as an empty delegate, so calling it with no subscribers does not throw.
        /// </summary>
        public static Action PlayFocusAnim = delegate() { };
		private float preBattleTime = 0;//控制闪烁频率，每次打击结束后部分提示会闪现，控制频率为半分钟闪现一次

		void Start()
		{
			m_miniMapUI = FindObjectOfType<UI_MiniMap>();
			UnitManager.OnUnitEventCallback += OnUnitEventCallback;
		}

		/// <summary>
		/// The unit's own hint is added even when there is no minimap. The minimap icon needs both
		/// a minimap and isShowInMiniMap.
		/// </summary>
		public void AddDestroyHint(BaseUnit unit, bool isPlayOverTimeAnim, bool isStayFocus, bool isShowInMiniMap)
		{
			if(m_miniMapUI != null)
			{	
				if(isShowInMiniMap)
				m_miniMapUI.CreateHintIcon(unit, (int)HintType.Destroy, isPlayOverTimeAnim, isStayFocus);
			}
			unit.AddHint((int)HintType.Destroy);
		}

		public void AddProtectHint(BaseUnit unit, bool isPlayOverTimeAnim, bool isShowInMiniMap)
		{
			if(m_miniMapUI != null)
			{
				if(isShowInMiniMap)
				m_miniMapUI.CreateHintIcon(unit, (int)HintType.Protect, isPlayOverTimeAnim, false);
			}
			unit.AddHint((int)HintType.Protect);
		}

		public void AddOccupyHint(BaseUnit unit, bool isPlayOverTimeAnim, bool isShowInMiniMap)
		{
			if(m_miniMapUI != null)
			{
				if(isShowInMiniMap)
				m_miniMapUI.CreateHintIcon(unit, (int)HintType.Occupy, isPlayOverTimeAnim, false);
			}
			unit.AddHint((int)HintType.Occupy);
		}

		public void AddTrigerHint(TrapTrigger triger, bool isPlayOverTimeAnim, bool isShowInMiniMap)
		{
			if(m_miniMapUI != null)
			{
				if(isShowInMiniMap)
				m_miniMapUI.CreateHintIcon(triger, (int)HintType.Trigger, isPlayOverTimeAnim, false);
			}
			triger.AddHint();
		}

		/// <summary>
		/// Only a minimap icon is created; the target area itself gets no hint.
		/// </summary>
		public void AddTargetArea(UI_TargetArea targetArea, bool isPlayOverTimeAnim, bool isShowInMiniMap)
		{
			if(m_miniMapUI != null)
			{
				if(isShowInMiniMap)
				m_miniMapUI.CreateHintIcon(targetArea, (int)HintType.TargetTeam, isPlayOverTimeAnim, false);
			}
		}

		/// <summary>
		/// Only the minimap icon is removed; hints added to the unit stay.
		/// </summary>
		public void RemoveHint(BaseUnit unit)
		{
			if(m_miniMapUI != null)
			{
				m_miniMapUI.RemoveHint(unit);
			}
		}

		public void Update()
		{
			// preBattleTime starts at 0, so the first call comes once Time.time passes 30. Each
			// unit death or destruction resets the timer, which keeps delaying the animation while
			// fighting goes on.
			if (Time.time - preBattleTime > 30) {
                PlayFocusAnim();
				preBattleTime = Time.time;
			}
		}

		void OnUnitEventCallback(UnitEventInfo e)
		{
			if(e.unitEvent == UnitEvent.UnitDead || e.unitEvent == UnitEvent.UnitDestroy)
			{
				preBattleTime = Time.time;
			}
		}
	}

}
