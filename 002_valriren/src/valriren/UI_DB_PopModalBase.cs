/*
 * Shared base for modal popups. It wires the close button and the background click to closing, and
 * runs the scale-in and scale-out of the content. ShowUI scales the content up from zero with an
 * overshoot ease, activates the panel and this object, and records this object in mCurrentGO.
 * CloseUI acts only while that record is set: it hides the background and scales the content to
 * zero before deactivating everything. Subclasses call Init and Terminate from their own lifecycle
 * methods and can override the cancel, close and show-finished hooks.
 */
using UnityEngine;

namespace valriren
{
	/// <summary>
	/// UI_DB_Popup modal.
	/// 如果有tween在弹出动画生成之后需要做的话 
	/// </summary>
	public class UI_DB_PopModalBase : MonoBehaviour
	{
		public UIPanel m_panel;
		public UI_ModalBg m_modalBg;
		public GameObject m_content;
		public UIButton m_closeButton;
		public UILabel m_titleLabel;
		protected GameObject mCurrentGO;
		protected UI_Defense mDefenseUI;
		/// <summary>
		/// Duration in seconds shared by the content tween and by the background's show and hide.
		/// </summary>
		[HideInInspector]
		public float m_animationTime = 0.3f;

		protected void Init() {
			mDefenseUI = UI_Defense.Instance;
			EventDelegate.Add(m_closeButton.onClick, HandleOnClose);
			if (m_modalBg){
				m_modalBg.OnClickCallback += HandleOnCancel;
			}
		}

		protected void Terminate() {
			EventDelegate.Remove(m_closeButton.onClick, HandleOnClose);
			if (m_modalBg){
				m_modalBg.OnClickCallback -= HandleOnCancel;
			}
		}

		protected virtual void HandleOnCancel()
		{
			HandleOnClose();
		}

		protected virtual void HandleOnClose()
		{
			CloseUI();
		}

		protected virtual void CloseUI ()
		{
			// Closing before ShowUI, or after the hide has finished, does nothing.
			if (mCurrentGO == gameObject){
				m_modalBg.Hide(m_animationTime);
				StartCoroutine(HideAnimation(m_animationTime));
			}
		}

		protected virtual void OnShowAnimationEnd() {

		}

		System.Collections.IEnumerator ShowAnimation(float t)
		{
			iTween.ScaleTo(m_content, UI_iTween.HashX("scale", Vector3.one, "time", t,  "easetype", iTween.EaseType.easeOutBack ));
			yield return new WaitForSeconds(t);
			OnShowAnimationEnd();
		}
		
		System.Collections.IEnumerator HideAnimation(float t){
			if (mCurrentGO){
				iTween.ScaleTo(m_content, UI_iTween.HashX("scale", Vector3.zero, "time", t));
				yield return new WaitForSeconds(t);
				mCurrentGO.SetActive(false);
				m_panel.gameObject.SetActive(false);
				
				mCurrentGO = null;
			}
		}
		
		protected void ShowUI() {
			m_content.transform.localScale = Vector3.zero;
			m_panel.gameObject.SetActive(true);
			gameObject.SetActive(true);

			StartCoroutine(ShowAnimation(m_animationTime));
			mCurrentGO = gameObject;
			m_modalBg.Show(m_animationTime);
		}
	}
}
