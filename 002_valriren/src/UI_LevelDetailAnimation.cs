/*
 * Switches one scene's UI among three views (level selection, unit and skill selection, and a
 * handbook panel) and keeps the active one in mCurrentView so the back button can step back one
 * view. Awake shows only the level view and wires the back button to GoBack. Start subscribes
 * ShowDetail to the earth fly-end event so the level view plays once that animation ends, and
 * OnDestroy unsubscribes. The public Goto methods move forward, and each view change sends a
 * button-click analytics event when one is available. Going back from the level view leaves for
 * the login system.
 */
using UnityEngine;
using ZenneRex.DataAnalytics.EventModel;

public class UI_LevelDetailAnimation : MonoBehaviour
{
	
	public static UI_LevelDetailAnimation Instance;
	public UIButton m_backButton;
	
	public valriren.UI_SelectLevel m_selectLevel;
	public UI_PanelSkillUnitSelect m_SkillUnitSelect;
	public valriren.UI_PanelHandbook m_PanelHandbook;
	public float m_zoffset = -600;
	
	GameObject mLevelView;
	GameObject mUnitSkillView;
    GameObject mTechView;
    GameObject mCurrentView;
	public bool refresh = true;
	
	void Awake()
	{	
		// Static handle to the latest instance; OnDestroy sets it back to null.
		Instance=this;
		mLevelView = m_selectLevel.gameObject;
		mUnitSkillView = m_SkillUnitSelect.gameObject;
        mTechView = m_PanelHandbook.gameObject;
        if (mTechView && mTechView.activeSelf)
            mTechView.SetActive(false);
		if(mUnitSkillView!=null&&mUnitSkillView.activeSelf)
			mUnitSkillView.SetActive(false);
		if(mLevelView!=null&&!mLevelView.activeSelf)
			mLevelView.SetActive(true);
		// GoBack compares mCurrentView by reference, so it must always hold one of the three view
		// objects.
		mCurrentView = mLevelView;
        EventDelegate.Add(m_backButton.onClick, GoBack);
		valriren.UI.UI_UserInfo.Load(GetComponent<UIRoot>());
    }
	// Use this for initialization
	void Start ()
	{
		// Restores normal time speed when this scene starts.
		Time.timeScale=1f;
		UI_EarthAnimation.OnEarthFlyEndCallback += ShowDetail;
	}
	
	// Update is called once per frame
	void Update () {        
    }

	void OnDestroy()
	{
		UI_EarthAnimation.OnEarthFlyEndCallback -= ShowDetail;
		Instance=null;
	}
	
	void ShowDetail()
	{				
		m_selectLevel.Play();
	}


	public void GotoUnitSkillView()
	{
		if (valriren.UI_SelectLevel.instance == null)
			return;
		if (valriren.UI_SelectLevel.instance.levelConfig == null)
			return;
		if (valriren.UI_SelectLevel.instance == null)
			return;
		if (valriren.UI_SelectLevel.instance.levelConfig == null)
			return;
		// With SkipSelect the unit view is shown on top while the level view stays active, and
		// mCurrentView is left unchanged, so the back button still acts as if the level view were
		// current.
		if (valriren.UI_SelectLevel.instance.levelConfig.SkipSelect)
		{
			mUnitSkillView.SetActive(true);
			return;
		}
		ButtonClickEvent analyticsEvent = ZenneRex.DataAnalytics.EventModel.AnalyticsEvent.Get(AnalyticsEventType.ButtonClick) as ButtonClickEvent;
		if (analyticsEvent != null)
			analyticsEvent.Collect(ButtonClickEvent.Category.ShowUnitAndSkill);
		mUnitSkillView.transform.localScale=Vector3.one;
		mLevelView.SetActive(false);
		mUnitSkillView.SetActive(true);
		mCurrentView = mUnitSkillView;
		// Reset runs after the view is active and marked current.
		m_SkillUnitSelect.Reset();
	}
	
    public void GotoTechView()
    {
        // Only hides the unit view, so this is meant to be called from that view; the level view
        // is not touched.
        mUnitSkillView.SetActive(false);
        mTechView.SetActive(true);
        mCurrentView = mTechView;
        m_PanelHandbook.Reset();
        ButtonClickEvent analyticsEvent = ZenneRex.DataAnalytics.EventModel.AnalyticsEvent.Get(AnalyticsEventType.ButtonClick) as ButtonClickEvent;
        if (analyticsEvent != null)
            analyticsEvent.Collect(ButtonClickEvent.Category.ShowHandBook);
    }

    void BacktoUnitSKillView()
    {
        mTechView.SetActive(false);
        mUnitSkillView.SetActive(true);
        mCurrentView = mUnitSkillView;
        ButtonClickEvent analyticsEvent = ZenneRex.DataAnalytics.EventModel.AnalyticsEvent.Get(AnalyticsEventType.ButtonClick) as ButtonClickEvent;
        if (analyticsEvent != null)
            analyticsEvent.Collect(ButtonClickEvent.Category.HideHandBook);
    }
    void BacktoLevelView()
    {
		// If either view is missing nothing happens, including no change to mCurrentView.
		if(mUnitSkillView!=null&&mLevelView!=null)
		{
            ButtonClickEvent analyticsEvent = ZenneRex.DataAnalytics.EventModel.AnalyticsEvent.Get(AnalyticsEventType.ButtonClick) as ButtonClickEvent;
            if (analyticsEvent != null)
                analyticsEvent.Collect(ButtonClickEvent.Category.ShowLevelSelect);
            m_SkillUnitSelect.Clear();
			mLevelView.SetActive(true);
			mUnitSkillView.SetActive(false);
			// Replays the level view animation, as after the earth flight.
			ShowDetail();
			mCurrentView = mLevelView;
		}
    }

    void BacktoStartScene()
    {
		// Clears the game type before switching to the login system.
		valriren.GameMgr.gameType = valriren.GameType.None;
		valriren.GameMgr.SwitchSys(new valriren.LoginSysPara());
    }

    void GoBack()
    {
        UniLog.Log("GoBack " + mCurrentView);
        // Level view leads to the start scene, unit view to the level view, and handbook to the
        // unit view; any other value does nothing.
        if(mCurrentView==mLevelView)
        {
            BacktoStartScene();
        }
        else if (mCurrentView == mUnitSkillView)
        {
           BacktoLevelView();
        }
        else if (mCurrentView == mTechView)
        {
           BacktoUnitSKillView();
        }
    }

	public void OnBtnPause()
	{
		valriren.UI_Settings.Show(transform, false);
	}

	public void OnBtnAchievement()
	{
		// Passes m_zoffset (-600 by default) to the achievement panel.
		valriren.UI_Achievement.show(transform, true, m_zoffset);
	}
	public void OnBtnSyncPVP()
	{
		valriren.GameMgr.gameType = valriren.GameType.SyncPVP;
		// Sets the SyncPVP type first, then switches to the prepare system with a null argument.
		valriren.GameMgr.SwitchSys(new valriren.PrepareSysPara(null));
	}

}
