/*
 * Shows one home land's entry panel: Show stores the land id, sets its name and replays the name
 * tween, and the enter button (hooked in Awake, unhooked in OnDestroy) starts edit mode for that
 * id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
	public class UI_HomeLandUI : MonoBehaviour {
		public UIButton m_enterButton;
		public UILabel m_nameLabel;
		public UITweener m_nameLabelTweener;
		public int mId;
		public UIButton m_resetEnterButton;

		void Awake()
		{
			EventDelegate.Add(this.m_enterButton.onClick, new EventDelegate.Callback(this.OnEnter));
		}

		void Start()
		{
		}

		void OnDestroy()
		{
			EventDelegate.Remove(this.m_enterButton.onClick, new EventDelegate.Callback(this.OnEnter));
		}

		void OnEnter()
		{
			GameMgr.Data.currentBaseId = this.mId;
			GameMgr.gameType = GameType.AsyncPVP_EditMode;
			GameMgr.EnterHomeLand(this.mId);
			GlobalManager.Instance.GameStart();
		}

		public void Show(int id)
		{
			this.mId = id;
			// Id 0 shows as the main land; any other id as a sub land.
			this.m_nameLabel.text = this.mId != 0 ? "SubLand" : "MainLand";
			// Rewinding first makes the name tween replay from its start on every Show.
			this.m_nameLabelTweener.ResetToBeginning();
			this.m_nameLabelTweener.tweenFactor = 0f;
			this.m_nameLabelTweener.PlayForward();
			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}
	}
}
