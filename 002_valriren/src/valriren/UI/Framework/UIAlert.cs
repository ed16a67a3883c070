/*
 * Modal popup with a title, a message, optional close and confirm buttons, and a modal background.
 * The static Create and ShowTip methods instantiate a prefab chosen by style and fill the labels;
 * callers attach handlers to the onConfirm, onClose and onShown lists. Awake clears the labels,
 * wires the buttons, hides the confirm button and takes the next unused panel depth. Start grows
 * the content from zero to its authored scale and fires onShown when the animation time has
 * passed. Closing shrinks the content and destroys the popup after the same duration.
 */
using valriren.UI.Framework;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using valriren.UI.Framework;

namespace valriren.UI.Framework
{
	/// <summary>
	/// 带提示框的窗口...
	/// </summary>
	public class UIAlert : MonoBehaviour
	{
		static readonly string alert1_path = "UI/Framework/UIAlert1";
		static readonly string alert2_path = "UI/Framework/UIAlert2";
		
		public UIPanel m_panel;
		
		public UI_ModalBg m_modalBg;

        public GameObject m_content;

		public UIButton m_closeButton; 
		public UIButton m_confirmButton; 

		public UILabel m_titleLabel;
		public UILabel  m_messageLabel;
		public GameObject[] m_bottomObjects;
		
		#region static methods

		/// <summary>
		/// Small, Normal and any unlisted style use the first prefab; only Large uses the second.
		/// </summary>
		static UIAlert Create(AlertStyle style)
		{
			string prefabName = string.Empty;
			switch (style) {
			case AlertStyle.Small:
				prefabName = alert1_path;
				break;
			case AlertStyle.Normal:
				prefabName = alert1_path;
				break;
			case AlertStyle.Large:
				prefabName = alert2_path;
				break;
			default:
				prefabName = alert1_path;

				break;
			}

           return UtilUI.AddChild<UIAlert>(prefabName,false);
		}

		/// <param name="t"></param>
		/// <param name="preafab"></param>
		/// <returns></returns>
		public static UIAlert Create(Transform t, Object preafab)
		{
            UIAlert a = UtilUI.AddChild<UIAlert>(preafab, false);
			// Puts the caller's transform inside the alert's content root, at its origin.
			t.parent = a.ContentRoot;
			t.localPosition = Vector3.zero;

			return a;
		}
		public static UIAlert ShowTip(string title,string message,AlertStyle style = AlertStyle.Normal)
		{
			UIAlert alert = Create(style);
			alert.Title = title;
			alert.Message = message;
			
			return alert;
		}

		public static UIAlert ShowTip(string title,string message,EventDelegate.Callback close,AlertStyle style = AlertStyle.Normal)
		{
			UIAlert alert = ShowTip(title,message,style);
			
			if(close != null)
			{
				EventDelegate.Add(alert.onClose,close);
			}
			return alert;
		}
		
		public static UIAlert ShowTip(string title,string message,EventDelegate.Callback confirm,EventDelegate.Callback close,AlertStyle style = AlertStyle.Normal)
		{
			UIAlert alert = ShowTip(title,message,style);

			// Awake hid the confirm button, so it shows only when a confirm callback is given and
			// the prefab has the button.
			if(confirm != null && alert.m_confirmButton)
			{
				EventDelegate.Add(alert.onConfirm,confirm);
				alert.m_confirmButton.gameObject.SetActive(true);
			}

			if(close != null)
			{
				EventDelegate.Add(alert.onClose,close);
			}
			return alert;
		}


		#endregion
		#region fileds
		#region delegates

		/// <summary>
		/// 打开窗口时的回调
		/// </summary>
		[System.NonSerialized]
		[HideInInspector]
		public List <EventDelegate> onShown = new List<EventDelegate>();
		/// <summary>
		/// 关闭窗口时的回调
		/// </summary>
		[System.NonSerialized]
		[HideInInspector]
		public List<EventDelegate> onClose = new List<EventDelegate>();
		/// <summary>
		/// 确认按钮时的回调
		/// </summary>
		[System.NonSerialized]
		[HideInInspector]
		public List<EventDelegate> onConfirm = new List<EventDelegate>();

		#endregion

		#region private varibles

		Vector3 mLocalScale = new Vector3();
		float mAnimationDuration = 0.3f;

		#endregion
		#endregion

		#region public props

		/// <summary>
		/// Gets or sets the duration of the animation.
		/// </summary>
		/// <value>The duration of the animation.</value>
		public float AnimationDuration
		{
			get{ return mAnimationDuration;}
			set{ mAnimationDuration = value; }
		}

		public string Title
		{
			get{ return m_titleLabel.text;}
			// A null or empty title disables the label instead of showing blank text.
			set{  
			 	m_titleLabel.text = value;
				m_titleLabel.enabled = string.IsNullOrEmpty(value) == false;
			}
		}

		public UILabel TitleLabel
		{
			get{ return m_titleLabel;}
		}
		public string Message
		{
			// The message label is optional; without it the getter returns null and the setter
			// does nothing.
			get{ 
				if(m_messageLabel)
                    return m_messageLabel.text;
               return null;
			}
			set{ 
				if(m_messageLabel)
				{
					m_messageLabel.text = value;
					m_messageLabel.enabled = string.IsNullOrEmpty(value) == false;
				}
			}
		}
		public UILabel messageLabel
		{
			get {
				return m_messageLabel;
			}
		}

       

		/// <summary>
		/// The transform object under which all window content should be parented.
		///人为就是子对象挂载的父对象
		/// </summary>
		public Transform ContentRoot
		{
			get { return m_content.transform; }
		}

		public int Depth
		{
			get{ return m_panel.depth;}
			set{m_panel.depth = value; }
		}

		/// <summary>
		/// This flag gates closing by a background click only; the close and confirm buttons ignore
		/// it.
		/// </summary>
		private bool mEnableCancel = true;
		public bool enableCancel
		{
			get { return mEnableCancel; }
			set {mEnableCancel = value ;}
		}

		public bool enableClose
		{
			set{ m_closeButton.isEnabled = value;}
		}

		public bool BottomVisible
		{
			set{
				// Null slots in m_bottomObjects are skipped.
				for (int i=0,n=m_bottomObjects.Length; i<n; i++) {
					if(m_bottomObjects[i])
					m_bottomObjects[i].SetActive(value);
				}
			}
		}
		#endregion

		#region MonoBehaviour

		void Awake()
		{
			Title = null;
			Message = null;

			if(m_closeButton)
			{
				EventDelegate.Add(m_closeButton.onClick,OnCloseButton);
			}

			if(m_confirmButton)
			{
				EventDelegate.Add(m_confirmButton.onClick,OnConfirm);
				m_confirmButton.gameObject.SetActive(false);
			}

			if (m_modalBg) {
				m_modalBg.OnClickCallback += HandleOnCancel;
			}
			// Takes the next unused depth so the new alert draws above the panels that already
			// exist.
			m_panel.depth = UIPanel.nextUnusedDepth;
		}

		void Start()
		{
			// The authored scale is saved before zeroing, so ShowAnimation has a scale to grow
			// back to.
			mLocalScale = m_content.transform.localScale;
			m_content.transform.localScale = Vector3.zero;
			StartCoroutine(ShowAnimation(mAnimationDuration));

			m_modalBg.Show(mAnimationDuration);
		}

		void OnDestroy()
		{
			onClose = null;
			onShown = null;
			onConfirm = null;
			if(m_confirmButton)
			{
				EventDelegate.Remove(m_confirmButton.onClick,OnConfirm);
			}
			if(m_closeButton)
			{
				EventDelegate.Remove(m_closeButton.onClick,OnCloseButton);
			}
			if (m_modalBg) {
				m_modalBg.OnClickCallback -= HandleOnCancel;
			}
		}

		/// <summary>
		/// Called when the modal background is clicked.
		/// </summary>
		void HandleOnCancel ()
		{
			if(enableCancel)
			{
				CloseView();
			}
		}

		#endregion

		void CloseView()
		{
			m_modalBg.Hide(mAnimationDuration);
			StartCoroutine(HideAnimation(mAnimationDuration));
		}

		public void Close()
		{
			CloseView();
		}

		#region on even
		/// <summary>
		/// Starts the close animation first; the confirm handlers run at once, before the popup is
		/// destroyed.
		/// </summary>
		void OnConfirm()
		{					
			CloseView();
			EventDelegate.Execute(onConfirm);
		}

		void OnCloseButton()
		{
			CloseView();
			EventDelegate.Execute(onClose);
		}

		#endregion
		#region 动画


		private IEnumerator ShowAnimation(float t)
		{
			iTween.ScaleTo(m_content, UI_iTween.HashX(
                        "scale",mLocalScale,"time",t,"easetype",iTween.EaseType.easeOutBack));
			// The wait matches the tween time, so onShown fires once the grow animation has had
			// time to finish.
			yield return new WaitForSeconds(t);

			EventDelegate.Execute(onShown);
		}
		private IEnumerator HideAnimation(float t)
		{
            iTween.ScaleTo(m_content, UI_iTween.HashX(
                        "scale",Vector3.zero,"time",t));
			yield return new WaitForSeconds(t);
			
			// Deactivated first so it disappears immediately, since Destroy takes effect only at
			// the end of the frame.
			gameObject.SetActive(false);
            GameObject.Destroy(gameObject);
		}

		#endregion
	}
}
