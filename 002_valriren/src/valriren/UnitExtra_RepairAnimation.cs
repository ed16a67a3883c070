/*
 * Steps through a list of HP thresholds, each with a begin and end animation clip, driven by the
 * regain component's HP reports. When the reported percent reaches the current threshold, the
 * begin clip plays. When any clip completes, the end clip plays and the list moves on to the next
 * entry.
 */
using UnityEngine;
using System.Collections.Generic;
namespace valriren
{
	public class UnitExtra_RepairAnimation : ZenneRex.UGMonoBehaviour
	{
		//property
		public List<HpAnimInfo> m_animHpConfig = new List<HpAnimInfo>();


		//self data
		int m_step;
		HpAnimInfo m_currentInfo;

		UnitExtraBehaviour_Regain m_regain;
		tk2dSpriteAnimator m_animator;

		void Start ()
		{
			m_regain = GetComponent<UnitExtraBehaviour_Regain>();
			if(m_regain)
				m_regain.OnAutoRegainCallback += UpdateHp;
			m_animator = GetComponent<tk2dSpriteAnimator>();
			if(m_animator)
				m_animator.AnimationCompleted += AnimationCompleted;

			m_step = 0;
			// Start indexes the first entry, so the list must have at least one entry.
			m_currentInfo = m_animHpConfig[m_step];
		}

		void OnDestory()
		{
			if(m_regain)
				m_regain.OnAutoRegainCallback -= UpdateHp;
			if(m_animator)
				m_animator.AnimationCompleted -= AnimationCompleted;
		}
		
		public void UpdateHp(float percent)
		{
			// The percent is a fraction; 0.45 becomes 45 and plays the clip if the threshold is 40
			// or less.
			if(percent * 100 >= m_currentInfo.m_percent)
			{
				m_animator.Play(m_currentInfo.m_clipBegin);
			}
		}
		
		void AnimationCompleted(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
		{
			m_animator.Play(m_currentInfo.m_clipEnd);
			++m_step;
			// After the last entry, the current info stays on that last entry.
			if(m_step < m_animHpConfig.Count)
			{
				m_currentInfo = m_animHpConfig[m_step];
			}
		}
	}
}
