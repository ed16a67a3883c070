/*
 * Runs the settings panel as a lazily loaded single instance that Show reparents and initialises.
 * Init copies the sound, music and HP-bar preferences into the toggles and into snapshot fields.
 * Toggle changes write to SiegePrefs immediately; OnClose rolls them back to the snapshot, while
 * OnConfirm keeps them. Button handlers swap between the main, account and language views. With
 * IsBattlePause set, the panel pauses play and enables the main-menu, retry and resume actions.
 */
using UnityEngine;
using System.Collections;
using PlatformSDK;
using valriren;
using ZenneRex.DataAnalytics.EventModel;

namespace valriren
{
public class UI_Settings : MonoBehaviour
{
#region param
    /// <summary>
    /// Gates OnGotoMain, OnRetry and the pause-resume logic in OnResume.
    /// </summary>
    public bool             m_IsBattlePause;
	public GameObject       m_LanguageView;
    public GameObject       m_AccountView;
    public GameObject       m_MainView;
    public UIToggle         m_musicToggle;
	public UIToggle         m_soundToggle;
    public UIToggle         m_hpToggle;
    public Transform          m_language;
    /// <summary>
    /// Index 0 is shown for Chinese and index 1 for any other language.
    /// </summary>
    public UILabel[]            languageNames;


    /// <summary>
    /// Snapshot of the preferences at the last Init, restored by OnClose.
    /// </summary>
    private bool            m_soundstat ;
    private bool            m_musicstat ;
    private bool            m_hpstat ;
    /// <summary>
    /// Cleared in OnDestroy so the next Show loads a fresh panel.
    /// </summary>
    private static UI_Settings mInstance ;
    private UIToggle tranzhTog;
    private UIToggle tranenTog;
#endregion param

#region function

	public static void Show( Transform parent, bool isbattle = false )
	{
		// Loads the prefab only once; later calls reuse the same, possibly inactive, object.
		if( mInstance == null )
		{
			mInstance = UtilGO.Load<UI_Settings>("UI/SettingUI35") ;
		}
		
		if( mInstance )
		{
			mInstance.transform.parent = parent ;
			mInstance.transform.localScale = Vector3.one ;
			mInstance.transform.localPosition = Vector3.zero ;
			mInstance.gameObject.SetActive(true);
			// Init runs on every Show, so the rollback snapshot is retaken each time the panel
			// opens.
			mInstance.Init();
		}
	}

    private void Init()
    {
        m_soundToggle.value = SiegePrefs.IsSoundOn ;
        m_musicToggle.value =  SiegePrefs.IsMusicOn;
        m_hpToggle.value = SiegePrefs.IsShowHp;
        
        m_soundstat = SiegePrefs.IsSoundOn ;
        m_musicstat = SiegePrefs.IsMusicOn ;
        m_hpstat = SiegePrefs.IsShowHp ;
        
        // Each toggle needs a child named sharp, which is visible while the option is off.
        m_hpToggle.transform.FindChild("sharp").gameObject.SetActive(!m_hpToggle.value);
        m_soundToggle.transform.FindChild("sharp").gameObject.SetActive(!m_soundToggle.value);
        m_musicToggle.transform.FindChild("sharp").gameObject.SetActive( !m_musicToggle.value);


        m_MainView.SetActive(true);


        // The language toggles are resolved here, so OnLanguage, OnEnglish and OnChinese need Init
        // to have run first.
        Transform tran = m_LanguageView.transform.FindChild("zh");
        tranzhTog = tran.GetComponent<UIToggle>();
        tran = m_LanguageView.transform.FindChild("en");
        tranenTog = tran.GetComponent<UIToggle>();
        // Any language other than "Chinese" is treated as English.
        if( "Chinese" == SiegePrefs.GetLanguage() )
        {
            languageNames[0].gameObject.SetActive(true);
            languageNames[1].gameObject.SetActive(false);
            tranzhTog.value = true;
        }
        else
        {
            languageNames[0].gameObject.SetActive(false);
            languageNames[1].gameObject.SetActive(true);
            tranenTog.value = true;
        }
    }

    private void Awake()
    {
    }

    private void Start()
    {
        // The handlers are bound in Start, so the values set in Init on the first Show do not
        // fire change events.
        EventDelegate.Add(m_soundToggle.onChange, OnSoundValueChanged);
        EventDelegate.Add(m_hpToggle.onChange, OnShowHpValueChanged);
        EventDelegate.Add(m_musicToggle.onChange, OnMusicValueChanged);
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {  
        // Unbinds the handlers added in Start before the static reference is cleared.
        EventDelegate.Remove(m_soundToggle.onChange, OnSoundValueChanged);
        EventDelegate.Remove(m_hpToggle.onChange, OnShowHpValueChanged);
        EventDelegate.Remove(m_musicToggle.onChange, OnMusicValueChanged);

        mInstance = null ;
    }

    void OnShowHpValueChanged()
    {
        // XOR is true only when the stored preference and the toggle differ. Example: pref on and
        // toggle off gives true, so ShowHp(false) is written. Equal values skip the write.
        if ( SiegePrefs.IsShowHp ^ m_hpToggle.value )
        {
            SiegePrefs.ShowHp(m_hpToggle.value);
        }
        m_hpToggle.transform.FindChild("sharp").gameObject.SetActive(!m_hpToggle.value);
     }


    void OnSoundValueChanged( )
    {
        if( SiegePrefs.IsSoundOn ^ m_soundToggle.value )
        {
            SiegePrefs.SoundOn( m_soundToggle.value ) ;
        }
        m_soundToggle.transform.FindChild("sharp").gameObject.SetActive(!m_soundToggle.value);
     }
    void OnMusicValueChanged( )
    {
        if( SiegePrefs.IsMusicOn ^ m_musicToggle.value )
        {
            SiegePrefs.MusicOn( m_musicToggle.value ) ;
        }
        m_musicToggle.transform.FindChild("sharp").gameObject.SetActive( !m_musicToggle.value);
    }


    public bool IsBattlePause
    {
        get
        {
            return m_IsBattlePause ;
        }
        set
        {
            m_IsBattlePause = value;
            // Play is paused only from the Playing state, but the analytics event is recorded
            // whenever the flag is set true.
            if ( m_IsBattlePause )
            {
                if( GameMgr.gameState == GameState.Playing  )
                {
                    GameMgr.GamePause();
                    LevelManager.Instance.LevelPause();
                }

                ButtonClickEvent ev = ZenneRex.DataAnalytics.EventModel.AnalyticsEvent.Get( AnalyticsEventType.ButtonClick, null ) as ButtonClickEvent ;
                if ( ev != null )
                {
                    ev.Collect( ButtonClickEvent.Category.ShowPausePannel );
                }
            }
        }
    }

    public void OnGotoMain()
    {
        if ( m_IsBattlePause )
        {
            GotoGameMenu();
        }
    }

    public void OnFeedback()
    {
        // On any other platform type, the feedback button does nothing.
        if ( PlatformManager.platformType == PlatformManager.PlatformType.K9 )
        {
            PlatformManager.OpenCustomerService();
        }
    }

    public void OnAccount()
    {
        
		// With no platform SDK, the in-panel account view is shown; otherwise the platform's own
		// profile screen opens.
		if(PlatformManager.platformType == PlatformManager.PlatformType.NULL)
		{
			m_MainView.SetActive(false);
            m_AccountView.SetActive(true);
            m_LanguageView.SetActive(false);
		}
        else
        {
            PlatformManager.OpenProfile();
        }
    }

    public void OnLanguage()
    {
        m_MainView.SetActive(false);
        m_AccountView.SetActive(false);
        m_LanguageView.SetActive(true);

        if ( "Chinese" == SiegePrefs.GetLanguage() )
        {
            tranzhTog.value = true;
        }
        else
        {
            tranenTog.value = true;
        }
    }

    public void OnEnglish()
    {
        // Acts only while the English toggle is on; a call with it off changes nothing.
        if (tranenTog.value)
        {
            SiegePrefs.SetLanguage( SiegeConfig.LanguageName_EN );
            languageNames[0].gameObject.SetActive(false);
        languageNames[1].gameObject.SetActive(true);
        }
    }
    public void OnChinese()
    {
        if (tranzhTog.value)
        {
            SiegePrefs.SetLanguage( SiegeConfig.LanguageName_CHS );
            languageNames[0].gameObject.SetActive(true);
        languageNames[1].gameObject.SetActive(false);
        }
    }
    public void OnBtBack()
    {

        // Returns to the main view after 0.3 seconds rather than at once.
        StartCoroutine(BackDelay(0.3f));
    }

    IEnumerator BackDelay(float time)
    {
        yield return new WaitForSeconds(time);
        this.OnBack();
    }

    public void OnConfirm()
    {
        this.gameObject.SetActive(false);
    }
    public void OnBack()
    {
        m_LanguageView.SetActive(false);
        m_MainView.SetActive(true);
        m_AccountView.SetActive(false);
    }

    public void OnClose()
    {
        // Reverts each preference that differs from the snapshot, undoing changes made since the
        // panel opened.
        if( SiegePrefs.IsShowHp ^ m_hpstat )
        {
            SiegePrefs.ShowHp( m_hpstat ) ;
        }

        if( SiegePrefs.IsSoundOn ^ m_soundstat )
        {
            SiegePrefs.SoundOn( m_soundstat ) ;
        }

        if( SiegePrefs.IsMusicOn ^ m_musicstat )
        {
            SiegePrefs.MusicOn( m_musicstat ) ;
        }

        this.gameObject.SetActive(false);
    }

    public void OnRetry()
    {
        if ( m_IsBattlePause )
        {
            ResetLevel();
        }
    }

    public void OnResume()
    {
    	if ( m_IsBattlePause )
        {
        	// Resumes only a paused game that has not ended, but the panel hides regardless.
        	if( GameMgr.gameState == GameState.Paused && !GameMgr.isGameOver )
                {
                    GameMgr.GameResume();
                    LevelManager.Instance.LevelResume();
                }

                ButtonClickEvent ev = ZenneRex.DataAnalytics.EventModel.AnalyticsEvent.Get( AnalyticsEventType.ButtonClick, null ) as ButtonClickEvent ;
                if ( ev != null )
                {
                    ev.Collect( ButtonClickEvent.Category.HidePausePannel );
                }
        }
        this.gameObject.SetActive(false);
    }

    public static void ResetLevel()
    {
        GameMgr.GameRestart();
    }

    public static void GotoGameMenu()
    {
        // GameResume runs before EnterEarthMemu because this path is reached only from the pause
        // panel, where play is paused.
        GameMgr.GameResume();
        GameMgr.EnterEarthMemu( true ) ;
	}
#endregion function
}

/// <summary>
/// Colours the active label white and the inactive one grey, and shows only the sprite matching the
/// state.
/// </summary>
[System.Serializable]
public class SettingItem
{
    public UISprite  m_onSprite ;
    public UISprite m_offSprite ;
    public UILabel  m_onLabel ;
    public UILabel  m_offLabel ;

    public void SetState( bool bOn )
    {
        if ( bOn )
        {
            On() ;
        }
        else
        {
            Off() ;
        }
    }

    public void On()
    {
        m_onLabel.color = Color.white ;
        m_offLabel.color = Color.gray ;
        m_onSprite.enabled = true ;
        m_offSprite.enabled = false ;
    }

    public void Off()
    {
        m_onLabel.color = Color.gray ;
        m_offLabel.color = Color.white ;
        m_onSprite.enabled = false ;
        m_offSprite.enabled = true ;
    }
}
}
