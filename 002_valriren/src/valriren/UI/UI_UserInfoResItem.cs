/*
 * One resource slot showing an icon, a count and a fill bar for a single ResourceType, read from a
 * shared UserAssets. Init finds the child widgets and subscribes to resource changes. Assigning
 * resourceType loads the icon and collect effect from SiegeConfig.ResourcesInfo and draws the
 * current value. When UserAssets reports a change of this slot's type, the icon pulses after the
 * collect animation and the number then counts toward the new value. mLastValue and
 * mLastLimitValue hold what is on screen, so the widgets are redrawn only on change.
 */
using UnityEngine;
using System.Collections;

namespace valriren.UI
{
	public class UI_UserInfoResItem : MonoBehaviour
	{
		private ResourceType		mType= ResourceType.None;

		private UIButton			mButton;
		private UIProgressBar		mProgress;
		private UILabel			mLabel;
		private UISprite			mIconSprite;
		private UI_DB_ResourceCollect	mResCollect;
		private UserAssets			mUserAsset;

		private const float			mTweenDuration = 0.2f;
		private Vector3				mTweenScale = new Vector3(1.5f, 1.5f, 1.0f);
		/// <summary>
		/// Both start at -1, so the first SetValue call redraws for any other count and limit.
		/// </summary>
		private int					mLastValue = -1;
		private int					mLastLimitValue = -1;

		private void Start()
		{
			// mButton is cached in Init. If Init has not run yet, BindEvent finds no button and
			// binds nothing.
			BindEvent(OnItemClick);
		}

		private void OnDestroy()
		{
			if (mUserAsset != null)
			{
				mUserAsset.OnResValueChanged-= HandleOnValueChanged;
			}
		}

		private void BindEvent(UIEventListener.VoidDelegate callback)
		{
			if (mButton)
			{
				var listener = UIEventListener.Get(mButton.gameObject);
				if (listener)
				{
					// Assigning replaces any earlier click handler instead of adding another one.
					listener.onClick = callback;
				}
			}
		}

		private void OnItemClick(GameObject go)
		{
			UISprite iconSprite = go.GetComponentInChildren<UISprite>();
			// Places the tip half the icon's width to the left and 20 units down from the button.
			Vector2 offset = new Vector2(-iconSprite.width / 2, -20);
			// The tip shows the type name in bold, its storage size, and its production per the
			// localized hour unit.
			UI_Tips.Show(go.transform, offset,
				string.Format(@"      [b]{0}[/b]
{1}: [b]{2}[/b]
{3}: [b]{4}[/b][sub] /{5}[/sub]",
				UtilLocalization.GetDisplayName(mType.ToString()),
				UtilLocalization.GetDisplayName("StorageSize"),
				mUserAsset.GetResourceMaxStorage(mType),
				UtilLocalization.GetDisplayName("Production"),
				mUserAsset.GetResourceProduction(mType),
				UtilLocalization.GetDisplayName("Hour")
				), true);
		}

		/// <summary>
		/// Widgets are taken as the first matching component among the children, with the icon
		/// found by the name "icon". A null asset leaves the item without a change subscription.
		/// </summary>
		public void Init(UserAssets asset){
			mButton = GetComponentInChildren<UIButton>();
			mProgress = GetComponentInChildren<UIProgressBar>();
			mLabel = GetComponentInChildren<UILabel>();
			mIconSprite = UtilExtern.GetComponentInChildrenByName<UISprite>(gameObject, "icon", false);
			mResCollect = GetComponentInChildren<UI_DB_ResourceCollect>();

			mUserAsset = asset;

			if (mUserAsset != null)
			{
				mUserAsset.OnResValueChanged+= HandleOnValueChanged;
			}
		}

		public ResourceType resourceType{
			get{
				return mType;
			}
			set{
				// Works only on a real change, so reassigning the same type does not refresh. A
				// non-None type makes the item visible, but the icon, value and collect effect are
				// set only when ResourcesInfo has an entry for it.
				if(mType != value)
				{
					mType = value;
					if(mType != ResourceType.None)
					{
						Visible = true;
						if(SiegeConfig.ResourcesInfo.ContainsKey(mType))
						{
							mIconSprite.spriteName = SiegeConfig.ResourcesInfo[mType].icon;
							mButton.normalSprite = SiegeConfig.ResourcesInfo[mType].icon;
							SetValue(mUserAsset.GetResource(mType), mUserAsset.GetResourceMaxStorage(mType));
							mResCollect.m_resourceType = mType;
							mResCollect.m_EffctPrefab = UtilGO.LoadPrefab(SiegeConfig.ResourcesInfo[mType].collectEffect) as GameObject;
						}
					}
				}
			}
		}

		public bool Visible{
			set{
				if(!value){
					// Hiding resets the type to None, so a later resourceType assignment counts as
					// a change and reloads, and ShowCollect declines hidden items.
					mType = ResourceType.None;
				}

				gameObject.SetActive(value);
			}
		}

		public bool ShowCollect(ResourceType resType, Vector3 pos, int num, System.Action<int> callback){
			if(mType == ResourceType.None){
				return false;
			}

			return mResCollect.ShowCollect(resType, pos, num, callback);
		}

		private void HandleOnValueChanged(ResourceType type){
			if(type == mType){
				// Changes to other resource types are ignored.
				StartCoroutine(PlayScaleAnimation(mIconSprite.gameObject));
			}
		}

		private void SetValue(int v, int m){
			if(v != mLastValue || mLastLimitValue != m){
				// For example, v 50 and m 200 fill the bar to 0.25.
				mProgress.value = Mathf.Clamp01(v / (float)m);
				mLabel.text = v.ToString();
				mLastValue = v;
				mLastLimitValue = m;
			}
		}

		private IEnumerator PlayScaleAnimation(GameObject go){
			// Waits for the collect animation before pulsing the icon; a zero duration skips both
			// the wait and the pulse.
			if(mResCollect.animationDuration > 0){
				yield return new WaitForSeconds(mResCollect.animationDuration);

				iTween.ScaleTo(go, UI_iTween.HashX("scale", mTweenScale, "time", mTweenDuration));
				yield return new WaitForSeconds(mTweenDuration);
				iTween.ScaleTo(go, UI_iTween.HashX("scale", Vector3.one, "time", mTweenDuration));
			}

			// Stopping by name restarts the count from the last drawn value when changes arrive
			// quickly. StartCoroutine cannot run on an inactive object, hence the
			// activeInHierarchy check.
			StopCoroutine("PlayNumberAnimation");
			if (gameObject.activeInHierarchy) {
				StartCoroutine("PlayNumberAnimation");
			}
		}

		private IEnumerator PlayNumberAnimation()
		{
			int current = mUserAsset.GetResource(mType);
			int limit = mUserAsset.GetResourceMaxStorage(mType);

			if (current == mLastValue && mLastLimitValue == limit)
				yield break;

			if (current != mLastValue)
			{
				// ResourceValue
				int nv = current;
				int ov = mLastValue;
				int lm = limit;

				int abs = Mathf.Abs(nv - ov);
				// Counting takes about 10 steps. Going from 100 to 135 gives abs 35, step 4 and n
				// 8, so the label shows 104 through 132, and SetValue at the end draws 135; a
				// decrease makes step negative.
				int step = Mathf.Max(Mathf.CeilToInt(abs / 10f), 1);
				int n = abs / step;
				step *= nv <= ov ? -1 : 1;

				for (int i = 1; i <= n; ++i)
				{
					int rv = ov + step * i;
					mLabel.text = rv.ToString();
					if (mProgress)
					{
						mProgress.value = Mathf.Clamp01(rv / (float)lm);
					}

					yield return new WaitForSeconds(0.001f);
				}
			}
			else if (limit != mLastLimitValue)
			{
				// ResourceLimit
				int nv = limit;
				int ov = mLastLimitValue;
				int cv = current;
				
				int abs = Mathf.Abs(nv - ov);
				int step = Mathf.Max(Mathf.CeilToInt(abs / 10f), 1);
				int n = abs / step;
				step *= nv <= ov ? -1 : 1;
				
				for (int i = 1; i <= n; ++i)
				{
					int rv = ov + step * i;
					mLabel.text = cv.ToString();
					if (mProgress)
					{
						mProgress.value = Mathf.Clamp01(cv / (float)rv);
					}
					
					yield return new WaitForSeconds(0.001f);
				}
			}

			// Draws the exact final values and records them as the on-screen state.
			SetValue(current, limit);
		}
	}
}
