/*
 * Shows the player's name, level, medals, diamonds, experience bar and a row of resource items,
 * all driven by the UserAssets object held in GameMgr.Data. Awake wires the button and input
 * callbacks. Start records the shown and hidden positions, gives every resource item the same
 * UserAssets, subscribes to its change events and fills the labels once; OnDestroy removes those
 * subscriptions. Level and diamond changes replay as a scale pulse through TweenLabel. Public
 * methods fly experience and resource effects into the panel, slide it out of view and back, and
 * create it under a UIRoot.
 */
using valriren.GameServer;
using valriren.UI.Framework;
using ZenneRex.GameServerSDK;
using UnityEngine;

namespace valriren.UI
{
	public class UI_UserInfo : MonoBehaviour
	{
		public UILabel					m_levelLabel;
		public UILabel					m_nameLabel;
		public UILabel					m_medalLabel;
		public UIProgressBar			m_expProgressBar;
		public UILabel					m_diamondLabel;
		public UIButton					m_BuyDiamondButton;
		public UI_ResourceGainEffect	m_expEffect;
		public UIInput					m_nameInput;
		public UI_UserInfoResItem[]		mResItems;
		public UIButton					m_levelButton;
		public UISprite					m_bgSprite;

		private UserAssets				mUserAsset;

		private const float				mTweenDuration = 0.2f;
		/// <summary>
		/// Peak scale of the label and icon pulse; z stays at 1 so only the on-screen size grows.
		/// </summary>
		private Vector3					mTweenScale = new Vector3(1.5f, 1.5f, 1.0f);

		private Vector3					mOriginLocalPos;
		private Vector3					mHideLocalPos;

		private void Awake()
		{
			EventDelegate.Add(m_BuyDiamondButton.onClick, OnBuyDiamond);
			EventDelegate.Add(m_nameInput.onSubmit, OnSumitName);
			EventDelegate.Add(m_levelButton.onClick, OnClickHead);

			// Hidden from the start; its handler only calls AddDiamondByCheat.
			m_BuyDiamondButton.gameObject.SetActive(false);
		}

		private void Start()
		{
			// Start runs after Load has set the top-left placement, so this captured position is
			// that placement.
			mOriginLocalPos = transform.localPosition;

			mHideLocalPos = mOriginLocalPos;
			// The hidden position sits 300 units above the shown one; Hide and Show tween between
			// the two.
			mHideLocalPos.y += 300;

			mUserAsset	= GameMgr.Data.userAsset;

			for (int i = 0, imax = mResItems.Length; i < imax; ++i)
			{
				if (mResItems[i])
				{
					// Items are initialised before the first HandleOnActiveResTypesChange call,
					// because that call sets resourceType, and the setter reads the UserAssets
					// passed in here.
					mResItems[i].Init(mUserAsset);
				}
			}

			// These subscriptions dereference mUserAsset, so GameMgr.Data.userAsset must already
			// exist when Start runs.
			mUserAsset.OnActiveResTypesChanged+= HandleOnActiveResTypesChange;
			mUserAsset.OnDiamondValueChanged	+= HandleOnDiamondValueChanged;
			mUserAsset.OnLevelUp				+= HandleOnLevelUp;
			mUserAsset.OnExpChanged			+= HandleOnExpChanged;

			DisplayUserAssets();
		}

		private void OnDestroy()
		{
			StopAllCoroutines();
			EventDelegate.Remove(m_BuyDiamondButton.onClick, OnBuyDiamond);
			EventDelegate.Remove(m_nameInput.onSubmit, OnSumitName);
			EventDelegate.Remove(m_levelButton.onClick, OnClickHead);

			mUserAsset.OnDiamondValueChanged-= HandleOnDiamondValueChanged;
			mUserAsset.OnLevelUp				-= HandleOnLevelUp;
			mUserAsset.OnExpChanged			-= HandleOnExpChanged;
			mUserAsset.OnActiveResTypesChanged -= HandleOnActiveResTypesChange;

			mUserAsset = null;
		}

		private void HandleOnActiveResTypesChange(int resIndex)
		{
			// The last resIndex+1 items receive types 0..resIndex and the earlier ones are hidden.
			// For example, with 4 items and resIndex 1, beg is 2: items 0 and 1 are hidden, item 2
			// gets type 0 and item 3 gets type 1.
			int beg = mResItems.Length - (resIndex + 1);
			for (int i = 0, imax = mResItems.Length; i < imax; ++i)
			{
				if (i < beg)
				{
					if (mResItems[i])
					{
						mResItems[i].Visible = false;
					}
				}
				else
				{
					if (mResItems[i])
					{
						mResItems[i].resourceType = (ResourceType)(i - beg);
					}
				}
			}
		}

		private void DisplayUserAssets()
		{
			if (mUserAsset == null)
				return;

			m_nameLabel.text = playerNameStr;
			m_levelLabel.text = mUserAsset.Level.ToString();
			m_medalLabel.text = mUserAsset.Medal.ToString();

			HandleOnExpChanged(mUserAsset.Exp, mUserAsset.MaxExpOfCurrentLv);
			// The initial diamond count is written without the pulse; later changes arrive through
			// HandleOnDiamondValueChanged and do animate.
			OnDiamondValueChanged(mUserAsset.diamond, false);

			HandleOnActiveResTypesChange(mUserAsset.ResActived);
		}

		private void OnBuyDiamond()
		{
			GameMgr.Data.userAsset.AddDiamondByCheat(1000);
		}

		private void OnSumitName()
		{
			string newPlayerName = m_nameInput.value;
			int minNameLength = 2;
			int maxNameLength = 20;

			// Names shorter than 2 characters are ignored. Names longer than 20 are cut to their
			// first 20 characters, so a 25-character entry sends only the first 20.
			if (string.IsNullOrEmpty(newPlayerName)
				|| newPlayerName.Length < minNameLength)
				return;

			if (newPlayerName.Length > maxNameLength)
				newPlayerName = newPlayerName.Substring(0, maxNameLength);

			ChangeNameRequest request = new ChangeNameRequest();
			request.name = newPlayerName;

			// On an error code, the reply shows an alert and puts the current display name back
			// into the input. On success, the new name becomes the display name and
			// TNManager.playerName.
			GameServerAPI.Client.Game<ChangeNameResponse>(request, (ChangeNameResponse response) =>
			{
				if (response.ret != (int)GameCommandErrorCode.OK) {
					UIAlert.ShowTip("ChangeNameResponse Error",
						string.Format("Error Code : {0}\n{1}", response.ret, ((GameCommandErrorCode)response.ret).ToString()),
						AlertStyle.Normal);

					// Reset
					m_nameInput.value = GlobalManager.Instance.UserIdentity.DisplayName;
				} else {
					GlobalManager.Instance.UserIdentity.DisplayName = newPlayerName;
					TNManager.playerName = GlobalManager.Instance.UserIdentity.DisplayName;

					UniLog.Log("Change Name OK : " + newPlayerName);
				}
			}, null);
		}

		/// <summary>
		/// Toggled by the level button. While true, the name label reads "DisplayName(Name)".
		/// </summary>
		private bool showPlayerID = false;
		private string playerNameStr
		{
			get
			{
				if (showPlayerID) {
					return string.Format("{0}({1})", GlobalManager.Instance.UserIdentity.DisplayName
						, GlobalManager.Instance.UserIdentity.Name);
				}

				return GlobalManager.Instance.UserIdentity.DisplayName;
			}
		}

		private void OnClickHead()
		{
			showPlayerID = !showPlayerID;
			m_nameLabel.text = playerNameStr;
		}

		private void HandleOnExpChanged(int c, int t){
			// Clamp01 keeps the bar between 0 and 1. If t is 0 and c is positive, the float
			// division yields infinity, which clamps to 1.
			m_expProgressBar.value = Mathf.Clamp01(c / (float)t);
		}

		private void HandleOnLevelUp(int n){
			// The new level reaches the label only at the end of TweenLabel, after the scale-up
			// half of the pulse.
			StartCoroutine(TweenLabel(m_levelLabel, n));
		}

		private void HandleOnDiamondValueChanged(int n){
			OnDiamondValueChanged(n, true);
		}

		private void OnDiamondValueChanged(int n, bool animated){
			// The text is set here at once, and TweenLabel sets the same value again when its
			// pulse ends.
			m_diamondLabel.text = n.ToString();

			if(animated){
				StartCoroutine(TweenLabel(m_diamondLabel, n));
			}
		}

		/// <summary>
		/// Scales the label up over 0.2 s and waits that long. It then starts a 0.2 s scale back to
		/// 1 and writes the value while that shrink is running.
		/// </summary>
		private System.Collections.IEnumerator TweenLabel(UILabel label, int v){
			iTween.ScaleTo(label.gameObject, UI_iTween.HashX("scale", mTweenScale, "time", mTweenDuration));
			yield return new WaitForSeconds(mTweenDuration);
			iTween.ScaleTo(label.gameObject, UI_iTween.HashX("scale", Vector3.one, "time", mTweenDuration));

			label.text = v.ToString();
		}

		public void ShowGainExp(Vector3 pos, int n){
			if(n > 0){
				UI_LabelTipManager.Show(string.Format("+{0}", n),
					transform.position + new Vector3(0, 80, 0),
					new Vector3(0, 50, 0),
					1.0f,
					Color.blue
				);
			}

			// The effect is created for any n, even when no tip is shown. HandleOnGainExpEffectEnd
			// is passed as its callback and adds the amount to UserAssets.
			m_expEffect.CreateEffect(n, pos, HandleOnGainExpEffectEnd);
		}

		private void HandleOnGainExpEffectEnd(int n){
			mUserAsset.AddExp(n);
		}

		public void ShowCollectResource(ResourceType resType, Vector3 pos, int num){
			// Non-positive amounts are dropped. Items are asked in order and the first to accept
			// the collect stops the loop; items whose type is None always decline.
			if(num <= 0){
				return;
			}

			for (int i = 0, imax = mResItems.Length; i < imax; ++i)
			{
				if(mResItems[i].ShowCollect(resType, pos, num, null)){
					break;
				}
			}
		}

		public void ShowReturnResource(int[] res, Vector3 pos)
		{
			// Each index of res is used directly as a ResourceType value, so res = {0, 5} sends 5
			// units of type 1.
			for (int i = 0, imax = res.Length; i < imax; ++i)
			{
				int num = res[i];
				if(num > 0)
				{
					ResourceType resType = (ResourceType)i;
					ShowCollectResource(resType, pos, num);
				}
			}
		}

		public void Hide(){
			TweenY(mHideLocalPos);
		}

		public void Show(){
			TweenY(mOriginLocalPos);
		}

		private bool mTweenPositionFlag = false;
		private const string sTweenPositionName = "UI_UserInfoTweenPosition";

		private void TweenY(Vector3 pos)
		{
			// Stops the named move that is still running, so a new Hide or Show takes over instead
			// of competing with it.
			if (mTweenPositionFlag)
			{
				iTween.StopByName(sTweenPositionName);
			}
			StartCoroutine(TweenPosition(pos));
		}

		private System.Collections.IEnumerator TweenPosition(Vector3 to)
		{
			// The flag stays set for the move's duration, which tells TweenY that a named tween
			// may need stopping.
			mTweenPositionFlag = true;
			iTween.MoveTo(gameObject, UI_iTween.HashX("position", to, "islocal", true, "time", mTweenDuration, "name", sTweenPositionName));
			yield return new WaitForSeconds(mTweenDuration);
			mTweenPositionFlag = false;
		}

		public static UI_UserInfo Load(UIRoot root)
		{
			// Places the new panel at the root's left and top edges; Start later records this as
			// the shown position.
			UI_UserInfo info = UtilUI.AddChild<UI_UserInfo>(root.transform, SiegeConfig.UIPrefab_UserInfo, false);
			info.transform.localPosition = new Vector3(UtilUI.GetLeft(root), UtilUI.GetTop(root), 0);
			return info;
		}

		public void ShowResOnly(){
			// Hides the parent objects of the level, medal and diamond labels. The name,
			// experience bar and resource items stay visible.
			m_levelLabel.transform.parent.gameObject.SetActive(false);
			m_medalLabel.transform.parent.gameObject.SetActive(false);
			m_diamondLabel.transform.parent.gameObject.SetActive(false);
		}
	}
}
