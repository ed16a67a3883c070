/*
 * Drives one skill button for the local player. InitUI binds the skill at mIndex on LocalPlayer,
 * sets the button icon and hooks the skill's start and completion callbacks, which Terminate
 * unhooks. Each frame, Update recolors the button, the cost label and the validity sprites from an
 * energy check. Selecting the button casts the skill when energy allows, while a drag shows a
 * range ring and, on release over the map, queues a use-skill command. The static
 * OnSkillButtonPressed action tells listeners such as the tooltip when a skill is pressed or
 * released, and after completion a per-second timer counts down the duration reported at skill
 * start.
 */
using UnityEngine;
using ZenneRex.DataAnalytics.EventModel;

namespace valriren.UI
{
	public class UI_SkillBtn : UI_ButtonUnitSkill
	{
		/// <summary>
		/// Installs an empty handler so OnSkillButtonPressed can be invoked when nothing has
		/// subscribed; handlers added later with += are combined with it.
		/// </summary>
		static UI_SkillBtn ()
		{
			if (null == OnSkillButtonPressed)
				OnSkillButtonPressed = (skill, toShow) => {};
		}

		public static System.Action<PlayerSkill, bool> OnSkillButtonPressed;

		public UILabel m_numberLabel;
		public UISprite m_GraySprite;
		public UISprite m_dragIconSprite;
		public UILabel m_durationLabel;
		public UISprite m_selectValidSprite;
		public UISprite m_selectInvalidSprite;
		public UISprite m_validSprite;
		public UISprite m_pipeSprite;
		public UILabel m_costLabel;
		public UI_ProgressSkillButton m_progressContainer;
		
		protected PlayerSkill mSkill;
		/// <summary>
		/// Remaining duration in seconds, set by HandleOnSkillStartCallback; a negative value makes
		/// SkillTimer stop the countdown.
		/// </summary>
		private float mDuration = -1;
		private Color mCostNormalColor;
		private UISprite mCdSprite;
		public UI_SkillToolTip m_toolTip;

		protected override void OnAwake()
		{
			if(m_costLabel)
				mCostNormalColor = m_costLabel.color;
			if (m_tk2dSprite)
				m_tk2dSprite.gameObject.SetActive (false);
		}
		
		protected override void OnStart()
		{
			base.OnStart();
			if(LocalPlayer) LocalPlayer.AddSkillButton(this,mIndex);
			InitUI();
			if(m_progressContainer) m_progressContainer.AddItem(this);
		}

		/// <summary>
		/// Returns true only when this call binds a skill, and false when one was already bound or
		/// the player still has none at mIndex.
		/// </summary>
		public bool TryAddSkill()
		{
			if (mSkill) return false;
			InitUI();
			if(mSkill) return true;
			return false;
		}

		void InitUI()
		{
			// The early return keeps the skill callbacks from being subscribed twice when both
			// OnStart and TryAddSkill run.
			if(mSkill) return;
			if(LocalPlayer)
			{
				if(mIndex >= 0 && mIndex < LocalPlayer.SkillAmount)
				{
					mSkill = LocalPlayer.GetSkill(mIndex);
				}
				// An out-of-range index leaves mSkill null, so the button hides itself until a
				// later TryAddSkill finds a skill.
				if(mSkill == null)
				{
					gameObject.SetActive(false);
					return;
				}
				else gameObject.SetActive(true);

				mCdSprite = GetComponent<UISprite>();
				string iconName = UI_EquipSkills.IconSprite(mSkill.gameObject.name);
				if(mCdSprite) mCdSprite.spriteName = iconName;
				if(mButton) mButton.normalSprite = iconName;


				if(mSkill)
				{
					mSkill.SkillCompleteCallback += OnSkillFinished;
					mSkill.OnSkillStartCallback += HandleOnSkillStartCallback;
				}
			}
			CancelSelected();
		}
		protected override void  Terminate ()
		{
			if(mSkill)
			{
				mSkill.SkillCompleteCallback -= OnSkillFinished;
				mSkill.OnSkillStartCallback -= HandleOnSkillStartCallback;
			}
			base.Terminate ();
		}
		void Update()
		{
			// Skips the frame until InitUI has bound a skill and found a UISprite on this object.
			if(mSkill != null && mCdSprite != null && LocalPlayer != null)
			{
				bool canCast = LocalPlayer.CheckEnergy(mSkill);
				m_pipeSprite.enabled = canCast; 
				// While neither selection sprite is on, only the idle validity sprite follows the
				// energy check. Once OnSelected has turned both on, this keeps exactly one of them
				// lit, depending on whether the skill is affordable.
				if(!m_selectValidSprite.enabled && ! m_selectInvalidSprite.enabled)
				{
					m_validSprite.enabled = canCast;
				}
				else
				{
					m_selectValidSprite.enabled = canCast; 
					m_selectInvalidSprite.enabled = !canCast;
				}
				// A skill the player cannot afford shows a black button and a red cost.
				ButtonColor = canCast ? Color.white : Color.black ;
				m_costLabel.color = canCast ? mCostNormalColor : Color.red;
				m_costLabel.text = mSkill.energyCost.ToString();
			}

		}

		protected override void OnDeselected ()
		{
			if(mSkill)
			{
				m_selectValidSprite.enabled = false;
				m_selectInvalidSprite.enabled = false;
				m_validSprite.enabled = false;
				mSkill.Cancel();
				OnSkillButtonPressed(mSkill, false);
			}
		}
		
		protected override void OnSelected ()
		{
			m_selectValidSprite.enabled = true; 
			// Both selection sprites start enabled, and the next Update leaves on only the one
			// that matches the energy check.
			m_selectInvalidSprite.enabled = true;
			m_validSprite.enabled = false;
			if(mSkill && mSkill.isUsable)
			{
				// The press is broadcast even when energy is short, so the tooltip still appears,
				// but the cast only happens when energy suffices.
				if(LocalPlayer.CheckEnergy(mSkill))
				{
					LocalPlayer.currentSkill = mSkill;
					mSkill.Cast(LocalPlayer);
				}
				OnSkillButtonPressed(mSkill, true);
			}
		}
		
		void OnSkillFinished()
		{
			m_durationLabel.gameObject.SetActive(true);
			// Calls SkillTimer immediately and then every second until it cancels itself.
			InvokeRepeating("SkillTimer", 0, 1);
			m_selectValidSprite.enabled = false;
			m_selectInvalidSprite.enabled = false;
			CancelSelectedState();
			OnSkillButtonPressed(mSkill, false);
			// The avaliableSkills entry at mIndex is what the level summary and the analytics
			// event record.
			var skill = LocalPlayer.avaliableSkills[mIndex];

			// report
			LevelSummaryStat summaryStat = LevelManager.Instance.SummaryStat;
			summaryStat.SampleSkillData(skill, mSkill.skillLevel, mSkill.energyCost);
			var playerSkillUseEvent = ZenneRex.DataAnalytics.EventModel.AnalyticsEvent.Get(ZenneRex.DataAnalytics.EventModel.AnalyticsEventType.PlayerSkillUse) as PlayerSkillUseEvent;
			if (playerSkillUseEvent != null)
				playerSkillUseEvent.Collect(skill);
		}

		protected override bool CanBeSelected
		{
			get	
			{
				return mSkill && mSkill.isUsable ;
			}
		}
		void OnDragStart()
		{
			// A drag only starts for a bound, usable and affordable skill; otherwise mDragging
			// stays false and OnDrag and OnDragEnd do nothing.
			if(!mSkill || !mSkill.isUsable || !LocalPlayer.CheckEnergy(mSkill))
				return;
			// Touch response in the battle view is turned off for the drag and restored in
			// OnDragEnd.
			UI_Battle.SetTouchRespond(false);
			this.HandleOnClick();
			var currentSkill = LocalPlayer.currentSkill as PlayerSkill;
			m_dragIconSprite.spriteName = mCdSprite.spriteName;
			m_dragIconSprite.transform.position = Util2D.touchPositionOnUI;
			m_dragIconSprite.gameObject.SetActive(true);
			
			// The ring radius comes from the scope of LocalPlayer.currentSkill, and the second
			// argument tells whether the skill targets the friendly camp.
			m_progressContainer.SetRingRange(currentSkill.scope, mSkill.targetCamp == CampRelationShip.Friend);
			m_progressContainer.UpdateRingRangePos(Util2D.touchPositionOnMap);
			m_progressContainer.ShowRingRange(true);
			mDragging = true;
		}
		bool mDragging = false;
		void OnDrag()
		{
			if(!mDragging) return;
			m_dragIconSprite.transform.position = Util2D.touchPositionOnUI;
			m_progressContainer.UpdateRingRangePos(Util2D.touchPositionOnMap);
		}
		void OnDragEnd()
		{
			if(!mDragging) return;
			mDragging = false;
			UI_Battle.SetTouchRespond(true);
			m_progressContainer.ShowRingRange(false);
			m_dragIconSprite.gameObject.SetActive(false);
			// Releasing over UI, or when the skill can no longer be used or paid for, cancels the
			// selection instead of issuing a command.
			if(UICamera.isOverUI)
			{
				this.CancelSelected();
				return;
			}
			if(!mSkill || !mSkill.isUsable || !LocalPlayer.CheckEnergy(mSkill))
			{
				this.CancelSelected();
				return;
			}
			var currentSkill = LocalPlayer.currentSkill as PlayerSkill;
			// The command carries the index of LocalPlayer.currentSkill in the player's skill list
			// and the release point on the map.
			int skillInx = LocalPlayer.GetSkillIndex(currentSkill);
			PvpEngine.CollectCommand(new CommandPlayerUseSkill(LocalPlayer.id, skillInx, Util2D.touchPositionOnMap));
		}

		void HandleOnSkillStartCallback (Vector3 pos, float t)
		{
			// The start position is converted from world to UI space so the duration label appears
			// over the skill's effect.
			m_durationLabel.transform.position = Util2D.GameWorldToUI(pos);
			mDuration = t;
		}
		
		/// <summary>
		/// Shows the whole seconds left and counts down by one per call. With mDuration at 2.5 the
		/// label reads 2s, 1s and 0s, then at -0.5 the timer cancels itself and hides the label.
		/// </summary>
		void SkillTimer()
		{
			if(mDuration >= 0)
			{
				m_durationLabel.text = ((int)mDuration).ToString()+"s";
			}
			else 
			{
				CancelInvoke("SkillTimer");
				m_durationLabel.gameObject.SetActive(false);
			}
			mDuration--;
		}

		/// <summary>
		/// Ready means a skill is bound and the player has enough energy for it.
		/// </summary>
		public override bool IsReady 
		{
			get
			{
				return (mSkill && LocalPlayer.CheckEnergy(mSkill));
			}
		}
	}
}
