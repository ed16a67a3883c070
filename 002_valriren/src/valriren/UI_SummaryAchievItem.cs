/*
 * Plays a summary of pending achievements in turn. After a delay, the item panel dips down and
 * back along a half sine, and each dip ends by showing the pending item at the current index and
 * advancing that index. ShowAchievs reads the pending list from the global AchievementManager,
 * shows the first item at once and starts the loop in Update. Once the index passes the count, the
 * manager is told to notify and reward. In debug mode five dips play without touching the manager.
 */
using UnityEngine;

namespace valriren
{
    public class UI_SummaryAchievItem : MonoBehaviour
    {
	    public float m_TimeAniDelay = 2;//开始播放动画的延迟
	    public float m_Time = 1.5f;//动画时间
	    public float m_Distance = 100;//动画弹幕的距离
	    /// <summary>
	    /// Rest position of the animated root, captured in Start and restored after each dip.
	    /// </summary>
	    Vector3 m_Opos = Vector3.zero;

	    public UILabel m_AchievName;
		public UILabel m_Dm;
	    public UILabel m_AchiP;
	    public GameObject m_MAX;
	    public GameObject[] m_Phases;
	    public Transform m_aniRoot;
	    public bool m_isDebug;
		AchievementManager m_achvManager;
	    
	    bool m_PlayAnim = false;
	    AchievementItem m_Item;
	    int m_curItemIndex = 0;
	    /// <summary>
	    /// Accumulated time: the first m_TimeAniDelay seconds are the wait, and the following
	    /// m_Time seconds are the dip.
	    /// </summary>
	    float m_lastTime = 0;
	    int m_TotalItem = 0;
	    
	void Start () {
		m_Opos = m_aniRoot.localPosition;
	}
		void Update () {
	        if (m_PlayAnim)
	        {
	            // Uses NGUI's RealTime, so the animation advances even when Time.timeScale is 0.
	            float delta = RealTime.deltaTime;

	            if (m_lastTime >= m_TimeAniDelay)
	            {
	                if (m_curItemIndex < m_TotalItem)
	                {
	                    float hd = m_lastTime - m_TimeAniDelay;
	                    if (hd < m_Time)
	                    {
	                        //弹幕动画
	                        float fi = hd / m_Time*Mathf.PI;

	                        // The phase runs from 0 to π over m_Time, so the offset peaks at the
	                        // midpoint and returns to 0; with the defaults, 0.75 s into the dip
	                        // the root sits 100 below rest.
	                        float n_distance = m_Distance * Mathf.Sin(fi);

	                        Vector3 delta_t = new Vector3(0, n_distance, 0);

	                        m_aniRoot.localPosition = m_Opos - delta_t;
	                        m_lastTime += delta;
	                    }
	                    else
	                    {
	                        m_aniRoot.localPosition = m_Opos;

	                        // Resetting to the delay value rather than zero makes the next dip
	                        // start at once, with no new wait.
	                        m_lastTime = m_TimeAniDelay;

	                        if (!m_isDebug)
	                        {
	                            m_Item = m_achvManager.NotNotifiedAchievement[m_curItemIndex];
	                            ShewInfo(m_Item);
	                        }


	                        m_curItemIndex += 1;
	                    }
	                }
	                else
	                {
									
	                    // Turning the flag off makes the reward call below run only once.
	                    m_PlayAnim = false;
	                    if (!m_isDebug)
	                    {
	                        m_achvManager.NotifyAndReward();
	                    }
	                }

	            }
	            else
	            {
	                m_lastTime += delta;
	            }
	        }
		}
		
		//支持外面调用属性
		public void ShowAchievs()
		{
		    if (m_isDebug)
		    {
		        m_PlayAnim = true;
                // Debug mode fakes five items and skips the manager entirely.
                m_TotalItem = 5;
		       return;
		    }
		    
			m_achvManager = GlobalManager.Instance.AchievementManager;
		    if (m_achvManager == null)
		    {
                UniLog.LogError("Achievement UI,Can not get AchievementManager by 'GlobalManager.Instance.AchievementManager'.");
                return;
		    }
		    	
	        if (m_achvManager.NotNotifiedAchievement.Count > 0)
	        {
	            // Each call starts again from the first pending item and waits out the delay.
	            m_curItemIndex = 0;
	            m_lastTime = 0;
	            // A null first entry stops here before anything plays.
	            m_Item = m_achvManager.NotNotifiedAchievement[m_curItemIndex];
	            if (m_Item == null)
	            {
                    UniLog.LogError("Got Wrong Achivement Item.");
                    return;
	            }

	            m_PlayAnim = true;
	            m_TotalItem = m_achvManager.NotNotifiedAchievement.Count;
	            ShewInfo(m_Item);
	        }
		}
		
		void ShewInfo(AchievementItem itme)
		{
		    // Without a name, no label, marker or phase changes for this item.
		    if (itme.Name == null)
		    {
		        UniLog.LogWarning("Don't have valid Achiev name.");
		        return;
		    }

		    int curPhase = itme.Phase;
		    var awaInfo = itme.GetAwardInfo(curPhase);
        
		    // The MAX marker shows when the current progress equals this phase's target; nothing
		    // here hides it again.
		    if (itme.Current == itme.GetTarget(curPhase))
		    {
		        m_MAX.SetActive(true);
		    }
			
			int diamond = 0;
			int achievePt = 0;
            
                // Rewards missing from the award map show as 0.
                if (awaInfo.ContainsKey(UserProfile.DIAMOND))
                {
                   diamond = awaInfo[UserProfile.DIAMOND];
                }
                if (awaInfo.ContainsKey(UserProfile.ACHIEVEMENT_POINT))
                {
                   achievePt = awaInfo[UserProfile.ACHIEVEMENT_POINT];
                }
            
            // Each label update is wrapped on its own, so a failure in one only logs a warning and
            // the others still update.
            try
            {
            m_AchievName.text = itme.Name;
		    m_AchievName.ProcessText(); 
            }
            catch
            {
                UniLog.LogWarning("dynamic fonts:AchievName fail because of untiy dynamic fonts");
            }
            // The marker for the current phase is switched on, and the others keep their state.
            m_Phases[curPhase].SetActive(true);
            try
            {
            m_Dm.text = diamond.ToString();
		    m_Dm.ProcessText();
            }
            catch
            {
                UniLog.LogWarning("dynamic fonts:Diamond fail because of untiy dynamic fonts");
            }
            try
            {
            m_AchiP.text = achievePt.ToString();
		    m_AchiP.ProcessText();
            }
            catch
            {
                UniLog.LogWarning("dynamic fonts:AchiP fail because of untiy dynamic fonts");
            }

		}

    }
}
