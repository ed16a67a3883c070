/*
 * Singleton overlay that shows one guide step at a time. StartGuide stores the step, places the
 * touch widget and tip over its target, computes a shade cutout, and shows the matching tip and
 * localized dialog. The click and drag handlers check the step's event type before calling its
 * OnExecute, and Stop hides it all.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren.Guide;

namespace valriren
{
	public class UIGuide : MonoBehaviour
	{
		public Color m_baseColor = new Color (0, 0, 0, 0.5f);

		public BoxCollider m_screenCollider;
		public BoxCollider m_touchCollider;
		public UIWidget m_widget;

		public Shader m_effectShader;
		public Texture m_cubeTexture;

		public Camera m_uiCam;
		public GameObject m_rootGO;
		public Transform m_tipTrans;

		ShadeEffect mShade;

		public GameObject m_TapPrefab;
		public GameObject m_pinchPrefab;
		public GameObject m_dragPrefab;

		Dictionary<GuideEventType, GameObject> mTips;

		UIGuideDialog mDialog;

		static UIGuide mInstance;

		public static UIGuide Instance {
			get {
				return mInstance;
			}
		}

		/// <summary>
		/// Loads the guide prefab only while no instance exists, and adds a ShadeEffect to the
		/// given object, kept on the prefab's UIGuide; Start later copies the shader, color and
		/// texture onto it.
		/// </summary>
		public static void Load (GameObject go)
		{
			if (Instance != null) {
				return;
			}

			if (!go) {
				return;
			}

			GameObject res = UtilGO.Load (SiegeConfig.UIPrefab_Guide);

			if (res) {
				res.name = "UIGuide";

				UIGuide uIGuide = res.GetComponentInChildren<UIGuide> ();

				if (uIGuide) {
					uIGuide.mShade = go.AddComponent<ShadeEffect> ();
				}
			}
		}

		void Awake ()
		{
			mInstance = this;

			// One inactive tip per event type under m_tipTrans; StartGuide activates the entry
			// matching the step's event type.
			mTips = new Dictionary<GuideEventType, GameObject> ();

			mTips.Add (GuideEventType.Click, UtilUI.AddChild (m_tipTrans, m_TapPrefab, false));
			mTips.Add (GuideEventType.Drag, UtilUI.AddChild (m_tipTrans, m_dragPrefab, false));
			mTips.Add (GuideEventType.Pinch, UtilUI.AddChild (m_tipTrans, m_pinchPrefab, false));

			mDialog = UIGuideDialog.Load (transform);

			HideTips ();
		}

		/// <summary>
		/// Shade cutout in viewport units: x and y are the touch collider's lower-left corner, z
		/// and w its width and height.
		/// </summary>
		Vector4 mShadeRect;

		void Start ()
		{
			if (mShade) {
				mShade.EffectShader = m_effectShader;
				mShade.m_baseColor = m_baseColor;
				mShade.m_shadeTexture = m_cubeTexture;
			}

			if (EasyTouch.instance) {
				EasyTouch.instance.nGUICameras.Add (m_uiCam);

				EasyTouch.instance.nGUILayers = SiegeConfig.EasyTouchGUILayerMask;
			}
		}

		void OnDestroy ()
		{
			mInstance = null;
		}

		public void OnClick (GameObject go)
		{
			UniLog.Log ("UIGuideListener.OnClick:" + Input.mousePosition);

			if (mTarget == null) {
				ShowShade (false);
				return;
			}

			if (mTarget.eventType != GuideEventType.Click) {
				return;
			}

			if (go != this.m_touchCollider.gameObject) {
				return;
			}

			// Respond-once steps run through RaiseEvent, which clears mTarget so later clicks are
			// ignored; other steps keep mTarget and may run again.
			if (mTarget.isRespondOnce) {
				RaiseEvent ();
				ShowShade (false);
			} else {
				mTarget.OnExecute ();

				m_tipTrans.gameObject.SetActive (false);
				mDialog.Hide ();
				ShowShade (false);
			}
		}

		public void OnDrag (GameObject go)
		{		
			if (mTarget == null) {				
				return;
			}

			// Pinch steps fire only with exactly two touches; click steps ignore drags.
			if (mTarget.eventType == GuideEventType.Pinch) {
				if (EasyTouch.GetTouchCount () == 2) {
					RaiseEvent ();
				}
			} else {
				if (mTarget.eventType == GuideEventType.Drag) {				
					RaiseEvent ();
				}
			}
		}

		void RaiseEvent ()
		{
			if (mTarget != null) {
				mTarget.OnExecute ();
				mTarget = null;
			}
		}

		GuideBase mTarget;

		void ShowShade (bool toShow)
		{
			if (mShade) {
				mShade.m_rect = mShadeRect;
				mShade.SetEnabled (toShow);
			}
		}

		public void StartGuide (GuideBase target)
		{
			mTarget = target;

			m_tipTrans.gameObject.SetActive (true);

			m_screenCollider.enabled = true;
			m_touchCollider.enabled = true;

			// Size is truncated to whole units, e.g. (120.7, 80.2) gives 120 by 80.
			m_widget.transform.position = Tk2dToGuideUI (mTarget.center);			

			m_widget.width = (int)mTarget.size.x;
			m_widget.height = (int)mTarget.size.y;						

			// Viewport corners of the touch collider, e.g. (0.4, 0.3) and (0.6, 0.5), give the
			// shade rect (0.4, 0.3, 0.2, 0.2).
			Vector3 boundMin = m_uiCam.WorldToViewportPoint (m_touchCollider.bounds.min);				

			mShadeRect.x = boundMin.x;
			mShadeRect.y = boundMin.y;

			Vector3 minWorld = m_uiCam.WorldToViewportPoint (m_touchCollider.bounds.min);
			Vector3 maxWorld = m_uiCam.WorldToViewportPoint (m_touchCollider.bounds.max);

			mShadeRect.z = maxWorld.x - minWorld.x;
			mShadeRect.w = maxWorld.y - minWorld.y;							

			m_tipTrans.transform.position = Tk2dToGuideUI (mTarget.textPosition);

			ShowShade (mTarget.isShowShade);

			if (mTips.ContainsKey (mTarget.eventType)) {
				mTips [mTarget.eventType].SetActive (true);
			}

			m_rootGO.SetActive (true);

			mDialog.Show (mTarget.dialog, UtilLocalization.GetDisplayName ("guide_" + mTarget.guideName));
		}

		/// <summary>
		/// Leaves mTarget set; disabling the colliders stops the overlay from catching touches.
		/// </summary>
		public void Stop ()
		{
			m_screenCollider.enabled = false;
			m_touchCollider.enabled = false;

			ShowShade (false);

			m_rootGO.SetActive (false);

			HideTips ();
		}

		void HideTips ()
		{
			foreach (var item in mTips) {
				if (item.Value) {
					item.Value.SetActive (false);
				}
			}

			mDialog.Hide ();
		}

		/// <summary>
		/// Converts a main-camera world point to a screen point, sets its depth to the guide
		/// camera's distance from the z=0 plane, then maps it back to world space through the guide
		/// camera with z forced to 0.
		/// </summary>
		private Vector3 Tk2dToGuideUI (Vector3 pos)
		{
			Camera fromCam = Camera.main;

			Vector3 result = fromCam.WorldToScreenPoint (pos);

			result.z = Mathf.Abs (m_uiCam.transform.position.z);

			Vector3 result2 = m_uiCam.ScreenToWorldPoint (result);

			result2.z = 0;

			return result2;
		}
	}
}
