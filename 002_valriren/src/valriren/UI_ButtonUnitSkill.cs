/*
 * Selectable unit or skill button. Awake runs OnAwake, Start runs Init then OnStart, and clicks
 * are ignored during replays. It stores an index, caches the local player lazily, and its
 * ButtonColor setter updates the default, hover and pressed colours only on a real change.
 */
using UnityEngine;
using valriren;

namespace valriren
{
	public class UI_ButtonUnitSkill : UI_ButtonSelected {
		protected int mIndex;
		Player	mPlayer;
		
		public UI_ButtonUnitSkill()
		{
		}

		public virtual void SetIndex(int idx)
		{
			mIndex = idx;
		}
		
		public int index
		{
			get {return mIndex;}
		}
		
		protected Player LocalPlayer
		{
			get {
				if (null == mPlayer)
				{
					mPlayer = PlayerManager.localPlayer;
				}
				return mPlayer;
			}
		}
		
		protected Color ButtonColor
		{
			get {
				return mButton.defaultColor;
			}
			set {
				if (mButton.defaultColor != value)
				{
					mButton.defaultColor = value;
					mButton.hover = mButton.defaultColor;
					mButton.pressed = SelectedColor;
					mButton.UpdateColor(true);
				}
			}
		}

		void Awake ()
		{
			OnAwake();
		}
		
		void Start()
		{
			Init();
			OnStart();
		}

		protected virtual void OnAwake()
		{
		
		}

		protected virtual void OnStart()
		{
		}
		
		public override void HandleOnClick ()
		{
			if (GameMgr.isReplay ())
			{
				return;
			}
			base.HandleOnClick ();
		}
		
		public virtual bool IsReady
		{
			get
			{
				return false;
			}
		}
	}//class UI_ButtonUnitSkill
}
