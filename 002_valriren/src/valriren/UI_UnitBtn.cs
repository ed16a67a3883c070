/*
 * A unit button that works in one of two modes, checked again by UI_Mode.TeamLeaderMode on every
 * start, update, select, deselect and terminate. In normal mode it shows a unit's icon, gold cost
 * and cooldown fill. When selected, it asks the team manager to create that unit, listens for a
 * single OnUnitCreated result and sets the cooldown flag from it. In team leader mode it binds to
 * the TeamLeaderInBattle at mIndex and puts that team into its area on the first Update. After the
 * put-in manager reports that action finished for this index, the button shows a count/total label
 * with a colored border, registers with the progress button, and slides up a refill mask that a
 * click or a downward drag turns into a refill cast. The team leader terminate path removes the
 * handlers added by InitEvents and InitRefillMask.
 */
using System;
using System.Collections;
using UnityEngine;
using LitJson;
using valriren;
using valriren.Guide;
using valriren.UI;

namespace valriren
{
public class UI_UnitBtn : UI_ButtonUnitSkill
{
	public UILabelColor m_labelColor;
	public UILabel m_costLabel;
	private UISprite mCdSprite;
	public UISprite m_GraySprite;
	public UnitInformation mUnitInfo;
	protected SpawnUnitComponent mSpawn;
	protected Unit unitPrefab;
	
	//
	// Team Leader
	//
	private const float mReinforceDuration = 0.2f;

	/// <summary>
	/// Sprite names for the border states; SetBorderSprite assigns them to the button's
	/// normalSprite.
	/// </summary>
	struct BorderInfo
	{
		public string sprite;
	}

	private BorderInfo mBorderSelect = new BorderInfo{ sprite = "btnUnit_border_select" };
	private BorderInfo mBorderPut = new BorderInfo{ sprite = "btnUnit_border_put" };
	private BorderInfo mBorderDanger = new BorderInfo{ sprite = "btnUnit_border_danger" };
	private BorderInfo mBorderUnselect = new BorderInfo{ sprite = "btnUnit_border_unselect" };

	public UISprite m_iconSprite;

	public UISprite m_borderSprite;
	public UISprite m_UnitIconSprite;
	public UISprite m_UnitIconBorderSprite;
	public UISprite m_UnitIconBlackBorderSprite;


	public UISprite m_pipeSprite;
	public UILabel m_unitValueLabel;
	public GameObject m_refillGO;
	public float m_refillOffsetY = 50f;

	/// <summary>
	/// Static, so the event is shared by every button; it starts as a no-op delegate, so invoking
	/// it needs no null check.
	/// </summary>
	public static Action<UI_UnitBtn> OnNewButtonActived = (UI_UnitBtn a) => {};
	public Action<UI_UnitBtn> OnButtonSelected = (UI_UnitBtn a) => {};

	TeamLeaderInBattle mTeamConfig;
	UI_TeamPutInManager mPutTeam;
	UI_ProgressSkillButton mProgress;

	/// <summary>
	/// Cleared after the first team leader Update, so AutoPutIn runs once per button.
	/// </summary>
	bool mAutoPutInFlag = true;
	Color mUnitBorderColor = Color.white;
	int mLastCost = -1;
	int mTotalValue;
	int mCurrentValue;
	/// <summary>
	/// Stays true until HandleOnActionFinished reports this button's first put-in; until then the
	/// team leader update skips the count, cost and thumb logic, and only this state allows
	/// TrySelect and IsSelected.
	/// </summary>
	bool bPutInFirstTime = true;
	/// <summary>
	/// Caches the last pipe-sprite state so SetThumbOnProgress touches the sprite only when the
	/// state changes.
	/// </summary>
	bool bThumbOnProgressLastValue = true;

	public UIButton m_refillButton;
	GameObject mRefillMaskGO;

	protected override void OnStart()
	{
		base.OnStart();

		m_costLabel.text = string.Empty;

		if (UI_Mode.TeamLeaderMode)
		{
			InitWork_TeamLeader();
		}
		else
		{
			DisableUI_TeamLeader();
			InitWork();
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (UI_Mode.TeamLeaderMode)
		{
			UpdateUI_TeamLeader();
		}
		else
		{
			UpdateUI();
		}
	}

	protected override UIButton GetButtonComponent()
	{
		return gameObject.GetComponentInChildren<UIButton>();
	}

	/// <summary>
	/// In team leader mode this returns the button's own default color rather than mNormalColor.
	/// </summary>
	protected override Color SelectedColor
	{
		get
		{
			if (UI_Mode.TeamLeaderMode)
			{
				return SelectedColor_TeamLeader;
			}
			return mNormalColor;
		}
	}

	protected override void OnSelected()
	{
		if (UI_Mode.TeamLeaderMode)
		{
			OnWork_TeamLeader();
		}
		else
		{
			OnWork();
		}
	}

	protected override void OnDeselected()
	{
		if (UI_Mode.TeamLeaderMode)
		{
			OnCancelWork_TeamLeader();
		}
		else
		{
			base.OnDeselected();
		}
	}

	protected override void Terminate()
	{
		if (UI_Mode.TeamLeaderMode)
		{
			OnTerminate_TeamLeader();
		}
		else
		{
			base.Terminate();
		}
	}

	/// <summary>
	/// Normal-mode spawn. The handler is subscribed before TacticsCreateUnit so the creation result
	/// is caught, and the handler removes itself after one call. CancelSelected runs on every path
	/// that gets past the three early returns, including when the prefab is missing.
	/// </summary>
	void OnWork()
	{
		PlayerManager.localPlayer.teamManager.ClearSelectUnit();
		checkSpawn();

		if(mUnitInfo == null)
		{
			UI_LabelTipManager.ShowInnerError("unitInfo null");
			return;
		}

        if (mSpawn == null)
        {
            UI_LabelTipManager.ShowInnerError("SpawnUnitComponent null");
			return;
        }

        if (mUnitInfo.InCD)
        {
            UI_LabelTipManager.ShowError("In CD");
            return;
        }

        if (unitPrefab)
        {
			if( LocalPlayer.teamManager )
			{
				LocalPlayer.teamManager.OnUnitCreated += HandleOnUnitCreated;
				LocalPlayer.teamManager.TacticsCreateUnit( unitPrefab.unitID );
			}
		}
		else
		{
			UI_LabelTipManager.ShowError("unitPrefab Error");
		}

        CancelSelected();
    }
		
	/// <summary>
	/// Runs every frame. The cooldown fill is the complement of cdPercent: a cdPercent of 0.25
	/// gives a fill of 0.75. The cost label color depends on whether the local player's gold covers
	/// goldCost.
	/// </summary>
	void UpdateUI()
	{
        if (mUnitInfo == null)
        {
            return;
        }
		
		if (mUnitInfo.isAvailable)
		{
			m_costLabel.text = GoldCostString( mUnitInfo.goldCost);

            bool isEnoughGold = mUnitInfo.goldCost <= LocalPlayer.gold;
            mCdSprite.fillAmount = 1f - mUnitInfo.cdPercent;

            if (m_labelColor != null)
            {
                m_labelColor.SetTextColor(isEnoughGold);
            }
		}
	}

    /// <summary>
    /// Turns the button's own sprite into a filled sprite for the cooldown display, then hides the
    /// button when no unit info is set. Otherwise it uses the unit's icon name for the cooldown,
    /// gray and normal button sprites.
    /// </summary>
    void InitWork()
    {
        // Cold down logic
        mCdSprite = GetComponent<UISprite>();
        if (mCdSprite)
        {
            mCdSprite.type = UIBasicSprite.Type.Filled;
            mCdSprite.fillAmount = 1f;
        }

        m_costLabel.text = string.Empty;

		if (LocalPlayer)
		{
			if ( LocalPlayer.baseBuilding)
			{
				mSpawn = LocalPlayer.baseBuilding.spawn ;
			}

            if (mUnitInfo == null)
            {
				gameObject.SetActive( false );
                return;
            }
            else
            {
                string spriteName = UtilUI.GetUnitIconSprite(mUnitInfo.id);

                if (mCdSprite)
                {
                    mCdSprite.spriteName = spriteName;
                }

                if(m_GraySprite)
                {
                    m_GraySprite.spriteName = spriteName;
                }

				if (mButton)
				{
					mButton.normalSprite = spriteName;
					mButton.ResetDefaultColor();
				}
            }
		}
    }

    /// <summary>
    /// Custom format with no decimal places, so the cost is rounded to a whole number with a "$ "
    /// prefix: 12.6 gives "$ 13".
    /// </summary>
    private string GoldCostString(float g)
    {
        return g.ToString("$ #.");
    }

    void checkSpawn()
    {
        if (mSpawn == null && LocalPlayer && LocalPlayer.baseBuilding)
        {
            mSpawn = LocalPlayer.baseBuilding.spawn;
        }
    }

    /// <summary>
    /// A non-null unit puts the unit info into cooldown; a null unit means creation failed, so the
    /// cooldown flag is cleared and an error is shown.
    /// </summary>
    void HandleOnUnitCreated(Unit u)
    {
        if (u)
        {
            mUnitInfo.InCD = true;
        }
        else
        {
            UI_LabelTipManager.ShowError("Spawn Error");
            mUnitInfo.InCD = false;
        }

        LocalPlayer.teamManager.OnUnitCreated -= HandleOnUnitCreated;
    }
		
	void SetBorderSprite(BorderInfo border)
	{
		mButton.normalSprite = border.sprite;	
	}

	/// <summary>
	/// Selected buttons use the select border, and when the team is in danger the border color
	/// cycles from white to red once per second, using the fractional part of Time.time. Unselected
	/// buttons show the put border before the first put-in, then the danger or unselect border.
	/// </summary>
	void SetSelectUI( bool bSel )
	{
		if( bSel )
		{
			SetBorderSprite( mBorderSelect );
			if( IsDanger )
			{
				Color c = Color.Lerp( Color.white, Color.red, Time.time - (int)Time.time);
				m_borderSprite.color = c;
			}
			else
			{
				m_borderSprite.color = Color.white;
			}
		}
		else
		{
			if( bPutInFirstTime )
			{
				SetBorderSprite( mBorderPut );
			}
			else if( IsDanger )
			{
				SetBorderSprite( mBorderDanger );
			}
			else
			{
				SetBorderSprite( mBorderUnselect );
			}
		}
	}

	public override void SetIndex(int idx)
	{
		base.SetIndex(idx);
		// The per-index tween name lets ShowRefillMaskAnimated stop only this button's tween by
		// name.
		mReinforceTweenName = string.Format("mReinforceTweenName_{0}",idx);
	}

	void InitComponents()
	{
		if( !mPutTeam ) 
		{
			mPutTeam = FindObjectOfType<UI_TeamPutInManager>();
		}
		if( !mProgress ) 
		{
			mProgress = FindObjectOfType<UI_ProgressSkillButton>();
		}

		if( m_GraySprite.gameObject )
		{
			m_GraySprite.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// The static event and the put-in manager's event are removed again in OnTerminate_TeamLeader.
	/// </summary>
	void InitEvents()
	{
		OnNewButtonActived += HandleOnNewButtonActived;
		if( mPutTeam )
		{
			mPutTeam.OnActionFinished += HandleOnActionFinished;
		}
	}


	/// <summary>
	/// The button hides itself when there is no team leader config for mIndex or its InitNumber is
	/// not positive. It then resets the border, pipe and refill visuals, and fills the unit icons
	/// and count from the first member.
	/// </summary>
	void InitWork_TeamLeader()
    {
		GuideController.Instance.ActiveIfPossible( GuideIDEnum.FirstRefill );
		mFirstRefill = GuideController.Instance.NeedGuide( GuideIDEnum.FirstRefill );

		InitComponents();
		InitEvents();

		if(LocalPlayer && LocalPlayer.teamManager)
		{
			mTeamConfig = LocalPlayer.GetTeamLeaderInBattle(mIndex);

			if( mTeamConfig == null 
				|| (mTeamConfig.teamleader.InitNumber <= 0 ) )
			{
				gameObject.SetActive( false );
			}
			else
			{
				string spriteName = mTeamConfig.teamleader.icon;
				if (m_iconSprite)
				{
					m_iconSprite.spriteName = spriteName;
				}
				
				gameObject.SetActive( true );
			}
		}

		ButtonColor = Color.white;
		
		m_refillGO.SetActive( false );
		m_pipeSprite.enabled = false;
		SetSelectUI( false );

		//
		// Unit Info
		//
		if( mTeamConfig != null 
			&& mTeamConfig.teamleader != null 
			&& mTeamConfig.teamleader.members[0] != null )
		{
			UnitIDEnum id = mTeamConfig.teamleader.members[0].unitID;
			

			m_UnitIconSprite.spriteName = id.ToString();
			m_UnitIconBorderSprite.spriteName = id.ToString() + "_b";
			m_UnitIconBlackBorderSprite.spriteName = m_UnitIconBorderSprite.spriteName;

			m_unitValueLabel.text = mTeamConfig.teamleader.CurrentNumber.ToString();
		}
		//
		// Refill Logic
		//
		InitRefillMask();
    }

	/// <summary>
	/// Passes the negation of the config's putIn flag to PutInArea; it needs a config, an area and
	/// a positive InitNumber.
	/// </summary>
	void AutoPutIn()
	{
		if(mTeamConfig != null
			&& mTeamConfig.Area != null
			&& mTeamConfig.teamleader.InitNumber >0 )
		{
			mPutTeam.PutInArea(mIndex, mTeamConfig.Area, !mTeamConfig.putIn);
		}
	}

	/// <summary>
	/// The auto put-in happens on the first frame that has a config. Per-frame selection, count and
	/// cost syncing only begins once the first put-in has finished.
	/// </summary>
	void UpdateUI_TeamLeader()
    {
		if( mTeamConfig == null ) return;
		
		if( mAutoPutInFlag )
		{
			AutoPutIn();
			mAutoPutInFlag = false;
		}

		if( bPutInFirstTime ) return;

		//
		// Update
		//
		if( mTeamConfig.team != null )
		{
			SetSelectUI( mTeamConfig.team.UI.IsSelected );
		}

		if( mTeamConfig.team )
		{
			CurrentText = mTeamConfig.team.UnitCount;
			CurrentCost = mTeamConfig.Cost;
		}

		SetThumbOnProgress( IsEnough );
	}

	/// <summary>
	/// Does nothing while the config is missing, in cooldown, or without a put-in manager. If the
	/// team is not yet put in or has no team object, it casts into the put-in manager and clears
	/// other selected teams. Otherwise it selects the existing team alone.
	/// </summary>
	void OnWork_TeamLeader()
	{
		if( mTeamConfig == null ||
		   mTeamConfig.IsCD ||
		   mPutTeam == null)
		{
			return;
		}

		if( !mTeamConfig.putIn
		   || !mTeamConfig.team )
		{
            //
            //Exchange
            //
			mPutTeam.Cast(mIndex, true);
			LocalPlayer.teamManager.ClearSelectedTeams();
			SetSelectUI(true);
			OnButtonSelected(this);
		}
		else
		{
			LocalPlayer.teamManager.SelectOneTeam( mTeamConfig.team );
			SetSelectUI(true);
		}
	}

	void OnCancelWork_TeamLeader()
	{
		if( mPutTeam ) 
		{
			mPutTeam.Cancel(mIndex);
		}
		SetSelectUI( false );
	}


	void OnTerminate_TeamLeader()
	{
		TerminateRefillMask();

		OnNewButtonActived -= HandleOnNewButtonActived;
		if ( mPutTeam ) 
		{
			mPutTeam.OnActionFinished -= HandleOnActionFinished;
		}
		base.Terminate();
	}

	/// <summary>
	/// Every button receives this event. Each one cancels its selected state, but only the button
	/// whose index matches goes on.
	/// </summary>
	void HandleOnActionFinished (int index)
	{
		CancelSelectedState();

		if( mIndex == index )
		{
			// first put
			if( bPutInFirstTime )
			{
				// The flag must be cleared before InitThumb, which returns early while it is still
				// set. mTotalValue is taken from CurrentNumber at this moment and becomes the
				// denominator for every later color and danger check.
				bPutInFirstTime = false;
				InitThumb();

				// Thumb to Progress Button
				mTotalValue = mTeamConfig.teamleader.CurrentNumber;
				CurrentText = mTotalValue;

				RegistTeamPutInEvent();
			}
			else if( LocalPlayer && LocalPlayer.teamManager && LocalPlayer.teamManager.teamAllDead)
			{
				CameraController.instance.MoveTo( mTeamConfig.Area.transform.position, UI_UnitBtn.mReinforceDuration );
			}
		}
	}

	/// <summary>
	/// A one-shot handler: it unregisters itself once the matching team leader reports its first
	/// put-in. Rescued units are added back and the count refreshed; with none, nearby teams are
	/// selected, but only when no other team is waiting to be put in.
	/// </summary>
	void HandleOnFirstPutIn( TeamLeader tl )
	{
		if( mTeamConfig != null && 
		   mTeamConfig.teamleader == tl )
		{
			UnregistTeamPutInEvent();

            //
            //补回遣散的士兵
            //
            if (mTeamConfig.UnitsRescued != null)
            {
                if (mTeamConfig.team != null)
                {
                    // add up
                    mTeamConfig.team.AddUnits(mTeamConfig.UnitsRescued);
                    // Cleared so the rescued units are not added a second time.
                    mTeamConfig.UnitsRescued = null;

                    // update ui
                    if (mTeamConfig.team)
                    {
                        CurrentText = mTeamConfig.team.UnitCount;
                    }
                    SetThumbOnProgress(IsEnough);
					if (!UI_Singleton<UI_Battle>.Instance.hasTeamToPutIn)
					{
						LocalPlayer.teamManager.SelectOneMoreTeam (mTeamConfig.team);
					}
                }
            }
            // Select Nearby
            else if (!UI_Singleton<UI_Battle>.Instance.hasTeamToPutIn)
			{
				LocalPlayer.teamManager.SelectTeamsNear (mTeamConfig.team);
			}
		}
	}

	void RegistTeamPutInEvent()
	{
		if(LocalPlayer && LocalPlayer.teamManager)
		{
			LocalPlayer.teamManager.OnTeamFirstPutIn += HandleOnFirstPutIn;
		}
	}
	
	void UnregistTeamPutInEvent()
	{
		if(LocalPlayer && LocalPlayer.teamManager)
		{
			LocalPlayer.teamManager.OnTeamFirstPutIn -= HandleOnFirstPutIn;
		}
	}

	/// <summary>
	/// Only works before the first put-in and with a config; it then acts as a click and reports
	/// true.
	/// </summary>
	public bool TrySelect()
	{
		if( !bPutInFirstTime )
		{
			return false;
		}

		if( mTeamConfig == null ) return false;

		HandleOnClick();

		return true;
	}

	/// <summary>
	/// The index must match mIndex, or an error is logged and nothing changes. On success it reruns
	/// the team leader setup and notifies all buttons through the static event.
	/// </summary>
	public void BecomeActive( int index )
	{
		if( index != mIndex )
		{
			UniLog.LogError("TeamLeader Index NOT SYNC UI_UnitBtn Index.");
			return;
		}

		if( mButton == null )
		{
			return;
		}

		InitWork_TeamLeader();
		OnNewButtonActived(this);
	}

	void HandleOnNewButtonActived (UI_UnitBtn btn)
	{
		if( btn == this )
		{
			return;
		}
	}

	/// <summary>
	/// Compares the team cost with the progress button's current value, so both mTeamConfig and
	/// mProgress must be set.
	/// </summary>
	bool IsEnough
	{
		get
		{
			return( mTeamConfig.Cost <= mProgress.CurrentValue);
		}
	}

	/// <summary>
	/// Does nothing when the value is unchanged. Colors follow the current/total ratio: with a
	/// total of 10, a count of 10 is cyan, 6–9 is green-cyan, 3–5 is pale yellow, and below 3 is
	/// red. The same color goes to the label and the icon border.
	/// </summary>
	int CurrentText
	{
		set
		{
			if( mCurrentValue != value )
			{
				mCurrentValue = value;
				if( mCurrentValue == mTotalValue )
				{
					mUnitBorderColor.r = 0;
					mUnitBorderColor.g = 1;
					mUnitBorderColor.b = 1;
				}
				else if( mCurrentValue >= mTotalValue *0.6f ) 
				{
					mUnitBorderColor.r = 0;
					mUnitBorderColor.g = 1;
					mUnitBorderColor.b = 0.667f;
				}
				else if( mCurrentValue >= mTotalValue *0.3f)
				{
					mUnitBorderColor.r = 1;
					mUnitBorderColor.g = 1;
					mUnitBorderColor.b = 0.667f;
				}
				else 
				{
					mUnitBorderColor.r = 1;
					mUnitBorderColor.g = 0;
					mUnitBorderColor.b = 0;
				}

				m_unitValueLabel.text = string.Format("{0}/{1}", mCurrentValue, mTotalValue);
				m_unitValueLabel.color = mUnitBorderColor;
				m_UnitIconBorderSprite.color = mUnitBorderColor;
			}

		}
	}

	/// <summary>
	/// True below half the total: with a total of 10, 4 counts as danger and 5 does not. With a
	/// total of 0 it is never true.
	/// </summary>
	bool IsDanger
	{
		get
		{
			return mCurrentValue < mTotalValue * 0.5f;
		}
	}

	int CurrentCost
	{
		set
		{
			if( mLastCost != value )
			{
				m_costLabel.text = value.ToString();
				mLastCost = value;
			}
		}
	}

	/// <summary>
	/// Shows the cost label, starts with the pipe hidden, and adds this button to the progress
	/// button's items.
	/// </summary>
	void InitThumb()
	{
		if( bPutInFirstTime ) return;

		CurrentCost = mTeamConfig.Cost;

		SetThumbOnProgress( false );

		m_refillGO.SetActive( true );

		if(mProgress)
		{
			mProgress.AddItem( this );
		}
	}

	/// <summary>
	/// The refill mask is shown only when energy is enough, the team is not in cooldown, it exists,
	/// and it has fewer units than the recorded total. This check runs on every call, before the
	/// early return.
	/// </summary>
	void SetThumbOnProgress( bool bEnabled )
	{
		ShowRefillMask( bEnabled && !mTeamConfig.IsCD 
		               && mTeamConfig.team
		               && mTotalValue > mTeamConfig.team.UnitCount );

		if( bThumbOnProgressLastValue == bEnabled ) return;

		bThumbOnProgressLastValue = bEnabled;
		m_pipeSprite.enabled = bEnabled;
	}

	Color SelectedColor_TeamLeader
	{
		get
		{
			return mButton.defaultColor;
		}
	}

	void DisableUI_TeamLeader()
    {
		m_iconSprite.enabled = false;
    }

	/// <summary>
	/// Depends on IsEnough, so in normal mode it needs a team config and a progress button to be
	/// present.
	/// </summary>
	public override bool IsReady
	{
		get
		{
			return IsEnough;
		}
	}
	// position refill
	#region Refill
	
	#region Mask
	
	void InitRefillMask()
	{
		// The raised position is the original local position moved up by m_refillOffsetY; the mask
		// slides between these two points.
		mRefillMaskGO = m_refillButton.gameObject;
		mRefillMaskGO.SetActive( false );
		mRefillFlag = false;

		mOriButtonPos = transform.localPosition;
		mReinforcePos = mOriButtonPos;
		mReinforcePos.y = mOriButtonPos.y + m_refillOffsetY;

		EventDelegate.Add (m_refillButton.onClick, OnRefill);
	}
	
	void TerminateRefillMask()
	{
		EventDelegate.Remove (m_refillButton.onClick, OnRefill);
	}
	
	void OnRefill()
	{
		Refill();
	}
	
	/// <summary>
	/// Casts a refill only when the team cost does not exceed the player's energy and the team has
	/// lost units.
	/// </summary>
	void Refill()
	{
		if( mTeamConfig.Cost > LocalPlayer.GetEnergy() )
		{
			return;
		}
		
		if( !mTeamConfig.team.HasLostUnit )
		{
			return;
		}
		
		mPutTeam.Cast(mIndex, false);
	}
	#endregion
	
	#region Click
	protected override void OnDoubleClick ()
	{
		LocalPlayer.teamManager.SelectTeamsNear( mTeamConfig.team );
	}
	
	/// <summary>
	/// Reports selected only before the first put-in, so later clicks do not hold the selected
	/// state.
	/// </summary>
	protected override bool IsSelected
	{
		get
		{
			return bPutInFirstTime && base.IsSelected;
		}
	}
	#endregion

	#region Drag
	
	/// <summary>
	/// Only runs while the mask is raised and not animating. The drag follows the touch vertically
	/// but cannot go above the raised position. Moving down by half the offset or more triggers a
	/// refill: with an offset of 50, the raised y is the original y plus 50, and reaching the
	/// original y plus 25 or lower refills and lowers the mask.
	/// </summary>
	void OnDrag()
	{
		if(!mRefillFlag || mRefillAnimating)
		{
			return;
		}
		
		var oriPos = transform.localPosition;
		var worldPos = Util2D.touchPositionOnUI;
		worldPos.x = transform.position.x;
		worldPos.z = transform.position.z;
		transform.position = worldPos;
		
		var nowPos = transform.localPosition;
		
		if( nowPos.y > mOriButtonPos.y + m_refillOffsetY)
		{
			transform.localPosition = oriPos;
		}

		if( mOriButtonPos.y + m_refillOffsetY - transform.localPosition.y >= m_refillOffsetY*0.5f )
		{
			Refill();
			ShowRefillMask( false );
		}
	}
	
	/// <summary>
	/// Releasing the drag snaps the button back to the raised height.
	/// </summary>
	void OnDragEnd()
	{
		if(!mRefillFlag || mRefillAnimating)
		{
			return;
		}
		
		var oriPos = transform.localPosition;
		oriPos.y = mOriButtonPos.y + m_refillOffsetY;
		transform.localPosition = oriPos;
	}
	#endregion
	
	Vector3 mReinforceToPos;
	Vector3 mOriButtonPos;
	Vector3 mReinforcePos;
	bool mRefillAnimating = false;
	
	/// <summary>
	/// While it runs, mRefillAnimating blocks drags. After the tween duration, the tween is stopped
	/// by name and the position is set exactly, so the button ends at the target even if the tween
	/// has not quite reached it.
	/// </summary>
	IEnumerator ShowRefillMaskAnimated( bool bEnabled )
	{
		mRefillAnimating = true;
		if( bEnabled )
		{
			mRefillMaskGO.SetActive( true );
			mReinforceToPos = mReinforcePos;
		}
		else
		{
			mRefillMaskGO.SetActive( false );
			mReinforceToPos = mOriButtonPos;
			
		}
		
		iTween.MoveTo( gameObject, UI_iTween.HashX( "position", mReinforceToPos, "time", mReinforceDuration, "islocal", true, "name", mReinforceTweenName ) );
		
		yield return new WaitForSeconds( mReinforceDuration );
		
		iTween.StopByName( gameObject, mReinforceTweenName );
		transform.localPosition = mReinforceToPos;
		
		mRefillAnimating = false;
	}
	
	bool mRefillFlag = false;
	string mReinforceTweenName;
	
	/// <summary>
	/// The XOR starts an animation only when the requested state differs from the current one. The
	/// first-refill guide fires once, the first time the mask is up while the team is in danger.
	/// </summary>
	void ShowRefillMask(bool bEnabled)
	{
		if( mRefillFlag ^ bEnabled )
		{
			mRefillFlag = bEnabled;
			
			StartCoroutine( ShowRefillMaskAnimated(bEnabled) ) ;
		}

		if (mFirstRefill && mRefillFlag && IsDanger)
		{
			mFirstRefill = false;
			GuideController.Instance.CheckGuide( GuideIDEnum.FirstRefill, this );
		}
	}

	#endregion

	#region GuideExtension
	bool mFirstRefill = true;
	#endregion
}
}
