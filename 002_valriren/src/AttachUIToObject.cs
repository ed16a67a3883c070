/*
 * Keeps a UI element over a scene object. Each LateUpdate, and on enable, the target's position
 * plus worldOffset is projected to the screen through the main camera, then back into world space
 * through the UI camera with z forced to 0. AdjustUIPos does nothing until the UI camera, the main
 * camera, the target and the tk2dCamera component all exist. UpdatePosition also waits for the
 * CameraController instance, so the call made inside Start returns early. When m_scaleFactor is
 * positive, the element's scale also follows the camera zoom within mRange.
 */
using UnityEngine;

public class AttachUIToObject : MonoBehaviour {
	protected Camera uiCam;
	protected Camera sceneCam;
	protected tk2dCamera tk2dCam;
	public GameObject attachObj;
	public float m_scaleFactor;

	public Vector3 offset = Vector3.zero;
	public Vector3 worldOffset = Vector3.zero;
	private Vector2 mRange = new Vector2(0.75f, 1.0f);
	private Vector3 mOriScale;

	private valriren.CameraController mCamHandler;

	private Transform mCacheAttachTrans ;
	private Transform mCacheUICamTrans ;
	private Transform mCacheTrans;

	void Awake()
	{
		mCacheTrans = transform;
	}

	void Start ()
	{
		uiCam = UICamera.mainCamera;
		sceneCam = Camera.main;
		if(Camera.main != null)
		{
            tk2dCam = Camera.main.gameObject.GetComponent<tk2dCamera>();
		}

		if (attachObj) {
			mCacheAttachTrans = attachObj.transform;
		}
		if (uiCam) {
			mCacheUICamTrans = uiCam.transform;
		}

		mOriScale = transform.localScale;
		AdjustUIPos();

		if(UtilUI.IsPhoneScreen)
			mRange = new Vector2(1.0f, 1.5f);//for phone version

		mCamHandler = valriren.CameraController.instance;
	}

	void LateUpdate ()
	{
		AdjustUIPos();
	}

	void OnEnable ()
	{
		AdjustUIPos();
	}

	void AdjustUIPos()
	{
		if (uiCam == null || sceneCam == null || attachObj == null || tk2dCam == null )
		{
			return;
		}

		UpdatePosition(mCacheAttachTrans.position);
	}

	public void SetAttachObject(GameObject go){
		attachObj = go;
		if (attachObj) {
			mCacheAttachTrans = attachObj.transform;
		}else{
			mCacheAttachTrans = null;
		}
	}

	public void UpdatePosition(Vector3 pos)
	{
		if (uiCam == null || sceneCam == null || tk2dCam == null || mCamHandler == null)
		{
			return;
		}
		Vector3 pos2d = sceneCam.WorldToScreenPoint(pos + worldOffset);

		// Setting the screen z to the UI camera's distance from this object makes
		// ScreenToWorldPoint land on this object's own depth plane.
		pos2d.z = Mathf.Abs(mCacheUICamTrans.position.z - mCacheTrans.position.z);

		float scale;
		// When m_scaleFactor is not positive, the clamped zoom still scales the screen-space
		// offset below.
		scale = Mathf.Clamp01(tk2dCam.ZoomFactor);

		if(m_scaleFactor>0)
		{
			// Lerp clamps t to 0..1. With the default range 0.75–1.0, ZoomFactor 2, m_scaleFactor
			// 1 and m_ZoomFactorMax 4, t is 0.5 and scale is 0.875.
			scale = Mathf.Lerp(mRange.x, mRange.y, tk2dCam.ZoomFactor * m_scaleFactor / mCamHandler.m_ZoomFactorMax);	//compute scale factor
			transform.localScale  = mOriScale*scale;
		}

		Vector3 posResult = uiCam.ScreenToWorldPoint(pos2d + offset * scale);
		posResult.z = 0f;
		mCacheTrans.position = posResult;	//update hp bar's pos
	}
}
