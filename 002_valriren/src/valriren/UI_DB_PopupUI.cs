/*
 * Base for small popups that float above a unit. ShowUI attaches the popup 30 above the unit's
 * hpCenter height (hpCenter.y 50 gives an offset of 80) and activates it; HideUI deactivates and
 * detaches it. Start runs Init before fetching the defense UI, and destroying the popup hides it
 * through Terminate.
 */
using UnityEngine;

namespace valriren
{
	/// <summary>
	/// 一些基本的点击操作的ui基类
	/// </summary>
	public class UI_DB_PopupUI : MonoBehaviour
	{
		public AttachUIToObject m_attach;

		protected BaseUnit mUnit;
		protected UI_Defense mDefenseUI;
		
		void Awake ()
		{
		}

		void Start ()
		{
			Init();
			mDefenseUI = UI_Defense.Instance;
		}
		
		void OnDestroy ()
		{
			Terminate();
		}

		protected virtual void Init() {
		}

		protected virtual void Terminate() {
			HideUI();
		}

		protected void ShowUI(BaseUnit unit) {
			if (unit == null)
				return;
			mUnit = unit;
			m_attach.worldOffset = new Vector3(0, mUnit.ui.hpCenter.y + 30f, 0);
			m_attach.SetAttachObject(mUnit.gameObject);
			
			if (!gameObject.activeSelf){
				 gameObject.SetActive(true);
			}
		}

		protected void HideUI() {
			if (gameObject.activeSelf){
				gameObject.SetActive(false);
			}
			m_attach.SetAttachObject(null);
			mUnit = null;
		}

		public virtual void UpdateUI(bool bValidArea) {
			
		}


		

	}
}
