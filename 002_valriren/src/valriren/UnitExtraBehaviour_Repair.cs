/*
 * Heals a building over time and plays damage-stage animations by HP. On enable, Repair runs after
 * one second and then every m_timeInterval seconds, adding m_regainHp. After each heal, PlayAnim
 * plays the current entry's begin clip if the HP percentage has reached that entry's threshold.
 * When a clip completes, the end clip plays and the next entry of m_animHpConfig becomes current.
 * At full HP the building is announced through OnRepairCompelete and this component disables
 * itself, which stops the repeating call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace valriren
{
	[Serializable]
	public class HpAnimInfo
	{
		/// <summary>
		/// This is a threshold on a 0 to 100 scale, compared with hpPercent times 100.
		/// </summary>
		public float m_percent;
		public string m_clipBegin;
		public string m_clipEnd;
		
        public void Copy(HpAnimInfo other)
        {
			m_percent = other.m_percent;
			m_clipBegin = other.m_clipBegin;
			m_clipEnd = other.m_clipEnd;
        }   
	}
	
	public class UnitExtraBehaviour_Repair : PvpSyncBehaviour
	{
		public static Action<Building_Base> OnRepairCompelete = (a) => { };

		public float m_regainHp = 10; //恢复量
		public float m_timeInterval = 6; //恢复时间 
		
		//순서대로 정렬되어 있다고 가정하에
		public List<HpAnimInfo> m_animHpConfig = new List<HpAnimInfo>();  

		private BattleComponent mBattle;

		private int mIndex; //m_animHpConfig 배열의 index
		private HpAnimInfo mInfo;
		
		private tk2dSpriteAnimator mAnimator;
		protected override void RealAwake()
		{
			mBattle = GetComponent<BattleComponent>();
			InitAnim();
		}

        protected override void OnEnable()
        {
        	base.OnEnable();
			
			if (mBattle == null) return;

			PlayAnim(mBattle.hpPercent);
			
			// Cancelling first keeps repeated enables from stacking several repeating calls.
			CancelInvoke("Repair");
			InvokeRepeating("Repair", 1, m_timeInterval);
        }
		
        protected override void OnDisable()
        {
        	base.OnDisable();
			
			if (mBattle == null) return;
			
			CancelInvoke("Repair");
        }

		private void Repair()
		{
			if (mBattle == null) return;
			
			mBattle.HpChange(m_regainHp, null);
			
			PlayAnim(mBattle.hpPercent);
			
			// Disabling here runs OnDisable, which cancels the repeating Repair.
			if (mBattle.finalHp >= mBattle.fullHp)
			{
				Building_Base b = GetComponent<Building_Base>();
				if (b) OnRepairCompelete(GetComponent<Building_Base>());
				enabled = false;
			}	
		}
		
		private void InitAnim()
		{
			mAnimator = GetComponent<tk2dSpriteAnimator>();
			if (mAnimator)
			{
				mAnimator.AnimationCompleted += AnimationCompleted;
			}
			
			mIndex = 0;
			// m_animHpConfig needs at least one entry by this point.
			mInfo = m_animHpConfig[mIndex];
		}
		
		private void AnimationCompleted( tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip )
		{
			mAnimator.Play(mInfo.m_clipEnd);

			mIndex++;
			// After the last entry, mInfo stays on it.
			if (mIndex < m_animHpConfig.Count)
			{
				mInfo = m_animHpConfig[mIndex];
			}
		}

		private void OnDestory()
		{
			if (mAnimator)
			{
				mAnimator.AnimationCompleted -= AnimationCompleted;
			}
		}

		private void PlayAnim(float percent)
		{
			// With hpPercent 0.45 and m_percent 40, 45 is at least 40, so the begin clip plays.
			// With hpPercent 0.35 nothing plays.
			if (percent * 100 >= mInfo.m_percent)
			{
				mAnimator.Play(mInfo.m_clipBegin);
			}
		}
		
	}
}
