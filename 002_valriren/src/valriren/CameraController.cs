/*
 * Drives the scene's 2D tk2d camera: it keeps the camera's position inside a movable rectangle
 * derived from the current map level's rect, and it handles touch drags, pinch and animated zoom,
 * target following, hit shakes and a tilt-shift blur fade. Awake builds the rects, clamps the zoom
 * range and queues a phone-screen zoom adaptation. The first OnPreRender finishes that adaptation,
 * and until then requested moves are only stored. Every zoom change goes through
 * UpdateCameraFactor and then FixMoveRect, which shrinks or grows mCamMoveRectAfterZoom and
 * re-clamps the position. Moves go through MoveTo and an iTween tween, whose running state also
 * blocks touch input and following.
 */
using System;
using UnityEngine;
using ZenneRex.DataAnalytics;
using ZenneRex.DataAnalytics.EventModel;

namespace valriren
{

    public class CameraController : MonoBehaviour
    {
        enum AdapterOnPhoneState
        {
            Init,
            NeedUpdate,
            End
        }

        /// <summary>
        /// World units the camera moves per unit of the "Mouse X"/"Mouse Y" axes while the middle
        /// mouse button is held.
        /// </summary>
        [HideInInspector]
        public float moveStep = 5f;
        /// <summary>
        /// Length in seconds of the animated zoom started by Zoom, ZoomMin and ZoomMax.
        /// </summary>
        [HideInInspector]
        public float zoomDuration = 0.3f;
        public float m_defaultZoomValue= 1;                                                 //default zoom value
        public bool m_ZoomByDefault = false;                                               //use default zoom
        public float m_ZoomFactorMax = 1.5f;
        public float m_ZoomFactorMin = 0.5f;
        /// <summary>
        /// Phone-only zoom settings: x is the starting factor, y becomes m_ZoomFactorMin and z
        /// becomes m_ZoomFactorMax when AdapterOnPhone detects a phone screen.
        /// </summary>
        public Vector3 m_zoomFactorOnPhone = new Vector3(1.5f, 1, 1.5f);

        /// <summary>
        /// Factor per unit of pinch distance per second used by GetZoomSpeed; it is doubled on
        /// phone screens.
        /// </summary>
        float mZoomSpeed = 0.025f;

        /// <summary>
        /// One-based index into m_camRects; CameraRect reads element m_currentMapLevel - 1.
        /// </summary>
        [Range(1, 10)]
        public int m_currentMapLevel;

        public Rect[] m_camRects;

        tk2dCamera mCacheTk2dCam;
        Camera mCacheCamOfTk2d;
        tk2dCamera mCacheTacticsTk2dCam;
        Transform mCacheTrans;
        /// <summary>
        /// Last zoom factor requested through UpdateCameraFactor, already clamped to the min/max
        /// range; move-rect sizing reads this value rather than the camera's own value.
        /// </summary>
        float mZoomfacOfTk2dCam = 1;

        Vector3 mLastTouchPos = Vector3.zero;

        /// <summary>
        /// Set in Awake only when a tk2dCamera is present, and cleared in OnDestroy.
        /// </summary>
        public static CameraController instance;

        private AdapterOnPhoneState mAdapterOnPhone = AdapterOnPhoneState.Init;

        void Awake()
        {
            // Without any map rects there is nothing to clamp against, so only this component is
            // removed and the GameObject stays.
            if (m_camRects == null || m_camRects.Length == 0)
            {
                Destroy(this);
                return;
            }

            mCacheTrans = transform;
            mCacheTk2dCam = GetComponent<tk2dCamera>();
            if (!mCacheTk2dCam)
            {
                return;
            }

            instance = this;

            var type = GameMgr.gameType;

            if (type == GameType.AsyncPVP_EditMode)
            {
                // SetMapLevel clamps to at least 1, so passing 0 selects the first rect: max(1,
                // min(0, length)) = 1.
                SetMapLevel(0);
            }
            else if (type == GameType.ASyncPVP || type == GameType.PVE_MiniLv)
            {
                SetMapLevel(0);
            }
            else if (type == GameType.AsyncPVP_Replay)
            {
                SetMapLevel(0);
            }

            mCacheCamOfTk2d = mCacheTk2dCam.GetComponent<Camera>();

            // Must run before AdapterOnPhone, because a phone screen then overwrites the
            // m_ZoomFactorMin that InitRects computes.
            InitRects();

            // An optional second tk2d camera is parented at the same spot, so it moves with this
            // one and UpdateCameraFactor keeps its zoom in step.
            mCacheTacticsTk2dCam = UtilGO.Load<tk2dCamera>(SiegeConfig.UIPrefab_TacticsCamera);
            if (mCacheTacticsTk2dCam)
            {
                mCacheTacticsTk2dCam.transform.parent = mCacheTrans;
                mCacheTacticsTk2dCam.transform.localPosition = Vector3.zero;
                mCacheTacticsTk2dCam.gameObject.SetActive(true);
            }

            //看地图用的，平时会挡住人物，导致点击不到
            Vector3 viewPortPos = transform.position;
            viewPortPos.z = -500.0f;
            transform.position = viewPortPos;

            // Called with false so that, on a non-phone screen, the adaptation ends here without
            // InitCameraPosition; on a phone screen it waits for OnPreRender.
            AdapterOnPhone(false);

            initOcclusionEffect();
        }

        void initOcclusionEffect()
        {
            gameObject.AddComponent<OcclusionEffect>();
        }

        void ActiveFOW(bool bActive)
        {
            FOWEffect mFOW = gameObject.GetComponent<FOWEffect>();
            mFOW.enabled = bActive;
        }
        // 立即设置相机位置不要用协程来做，否则在生成完地图后判断坦克和墙体相对于屏幕的位置关系时，
        // 会因为这个逻辑晚一帧执行导致判断位置关系的结果错误。

        void Start()
        {
            // First clamps the scene's starting position into the unzoomed move rect.
            FixCameraPosition(CameraMoveRect);

            _evt = AnalyticsEvent.Get(AnalyticsEventType.CameraControl) as CameraControlEvent;
            var type = GameMgr.gameType;

            if (type == GameType.AsyncPVP_EditMode)
            {
                ActiveFOW(false);
            }
            else if (type == GameType.ASyncPVP || type == GameType.PVE_MiniLv)
            {
                ActiveFOW(true);
            }
            else if(type == GameType.AsyncPVP_Replay)
            {
                ActiveFOW(false);
            }
            // On a phone screen the adaptation is still pending here, so moves made by this call
            // are stored in mAdapterPosOnPhone and applied when OnPreRender ends the adaptation.
            InitCameraPosition();
            if(m_ZoomByDefault)
            {
                // A default zoom bypasses the phone adaptation (it ended in Awake), so the rect is
                // refitted here and the camera returns to the position captured in Awake, clamped
                // to the new rect.
                UpdateCameraFactor(m_defaultZoomValue);
                FixMoveRect();
                FixCameraPosition(mAdapterPosOnPhone, mCamMoveRectAfterZoom);
            }
            mFollowTransform = null;
        }

        void Update()
        {
            if (mZooming)
            {
                // mZoomTime is advanced before the lerp, so the last step can pass a ratio above
                // 1; Mathf.Lerp clamps it, giving exactly mZoomTo. The next frame sees the time
                // past the duration and ends the zoom.
                if (mZoomTime <= zoomDuration)
                {
                    mZoomTime += PvpTime.deltaTime;
                    float ft = mZoomTime / zoomDuration;
                    float nf = Mathf.Lerp(mZoomFrom, mZoomTo, ft);
                    UpdateCameraFactor(nf);
                }
                else if (mZoomTime > zoomDuration)
                {
                    mZoomTime = 0.0f;
                    mZooming = false;
                }
            }

            if (mFollowTransform)
            {
                // Following a transform snaps straight to it each frame, without clamping it into
                // a move rect.
                CameraPosition = mFollowTransform.position;
            }
        }

        void OnPreRender()
        {
            if (mZooming && !mZoomIgnorPos)
            {
                FixMoveRect();

                Vector3 fixMoveVec = CameraPosition + mZoomFromPosition - mCacheCamOfTk2d.ScreenToWorldPoint(mZoomToPosition);
                FixCameraPosition(fixMoveVec, mCamMoveRectAfterZoom);
            }
            // Runs each render but returns at once once the adaptation state is End, so only the
            // first frames do work.
            AdapterOnPhone(true);
        }

        void OnDestroy()
        {
            instance = null;
            mFollowTransform = null;
        }

        private Transform mFollowTransform;
        public void FollowTransform(Transform t)
        {
            mFollowTransform = t;
        }

        public bool isAdapterOnPhone
        {
            get { return mAdapterOnPhone == AdapterOnPhoneState.End; }
        }

        private Vector3 mAdapterPosOnPhone = new Vector3();
        /// <summary>
        /// A one-way state machine: Init, then NeedUpdate (phone screens only), then End. While the
        /// state is not End, TweenMoveTo records targets instead of moving, so the last requested
        /// position is applied once the adapted zoom and rect exist.
        /// </summary>
        private void AdapterOnPhone(bool bLooped)
        {
            if (mAdapterOnPhone == AdapterOnPhoneState.End)
            {
                return;
            }

            if (mAdapterOnPhone == AdapterOnPhoneState.Init)
            {
                UniLog.LogWarning("--------------------------CameraController.AdapterOnPhone");
                if (!m_ZoomByDefault&&UtilUI.IsPhoneScreen)
                {
                    UniLog.LogWarning("--------------------------CameraController.IsPhoneScreen");
                    mAdapterPosOnPhone = CameraPosition;

                    // Phone screens replace the zoom range computed by InitRects with the y and z
                    // values, then apply the x value as the starting factor, which
                    // UpdateCameraFactor clamps into that new range.
                    m_ZoomFactorMin = m_zoomFactorOnPhone.y;
                    m_ZoomFactorMax = m_zoomFactorOnPhone.z;
                    UpdateCameraFactor(m_zoomFactorOnPhone.x);
                    mAdapterOnPhone = AdapterOnPhoneState.NeedUpdate;
                    mZoomSpeed *= 2.0f;
                }
                else
                {
                    mAdapterPosOnPhone = CameraPosition;
                    AdapterOnPhoneEnd(bLooped);
                }
            }
            else if (mAdapterOnPhone == AdapterOnPhoneState.NeedUpdate)
            {
                AdapterOnPhoneEnd(bLooped);
            }
        }

        private void AdapterOnPhoneEnd(bool bLooped)
        {
            mAdapterOnPhone = AdapterOnPhoneState.End;

            FixMoveRect();
            FixCameraPosition(mAdapterPosOnPhone, mCamMoveRectAfterZoom);
            // The looped path comes from OnPreRender; it re-runs the game-type placement, which
            // the deferred moves could not do before.
            if (bLooped) { InitCameraPosition(); }
        }

        protected void InitCameraPosition()
        {
            switch (GameMgr.gameType)
            {
                case GameType.AsyncPVP_Scout:
                case GameType.VisitHomeland:
                    // Vector3.zero stands for "no first position set", so the camera keeps its
                    // current position.
                    if (mFirstPos != Vector3.zero)
                    {
                        CameraPosition = mFirstPos;
                    }
                    break;

                case GameType.SyncPVP:
                case GameType.ASyncPVP:
                case GameType.PVE_MiniLv:
                case GameType.AsyncPVP_Replay:
                case GameType.PVE_MiniLv_Scout:
                case GameType.SyncPVP_Replay:
                    // In battle-type modes the camera is centred on the first deploy area of the
                    // local player's tag, clamped to the zoomed move rect; if there is no manager
                    // or area, it stays put.
                    UI_TeamPutInManager pvpMgr = FindObjectOfType<UI_TeamPutInManager>();
                    if (pvpMgr)
                    {
                        UI_TeamPutInArea myTeamPutInArea = pvpMgr.FirstArea(PlayerManager.localPlayer.playerTagStr);
                        if (myTeamPutInArea)
                        {
                            FixCameraPosition(myTeamPutInArea.transform.position, mCamMoveRectAfterZoom);
                        }
                    }
                    break;
                case GameType.AsyncPVP_EditMode:
                    if (mFirstPos != Vector3.zero)
                    {
                        CameraPosition = mFirstPos; 
                    }
                    break;
            }
        }

        public void SetMapLevel(int n)
        {
            // Clamps to 1..m_camRects.Length; for example, 7 with 3 rects gives 3, and 0 or a
            // negative value gives 1.
            m_currentMapLevel = Mathf.Max(1, Mathf.Min(n, m_camRects.Length));
        }

        float mZoomTo = 1;
        float mZoomFrom = 0;
        float mZoomTime = 0;
        bool mZooming = false;

        Vector3 mZoomToPosition = Vector3.zero;
        Vector3 mZoomFromPosition = Vector3.zero;
        bool mZoomIgnorPos = false;
        /// <summary>
        /// Only starts the animation that Update drives; mZoomfacOfTk2dCam changes frame by frame
        /// there. A second call during a zoom, or a target equal to the current factor, is ignored.
        /// </summary>
        private void Zoom(float zt)
        {
            if (mZooming)
            {
                return;
            }

            if (mZoomfacOfTk2dCam == zt)
            {
                return;
            }

            mZooming = true;
            mZoomTime = 0;
            mZoomFrom = mZoomfacOfTk2dCam;
            mZoomTo = zt;
            mZoomIgnorPos = true;
        }

        private Vector3 m_shakeAmount = new Vector3(50, 50, 0);

        /// <summary>
        /// Shakes only when pos lies strictly inside the main camera's view, with a strength that
        /// falls off linearly from the view centre. For example, a half-diagonal of 500 and pos 200
        /// from the centre gives fFactor 0.6, so with factor 1 the amount is (30, 30, 0) over 0.25
        /// seconds.
        /// </summary>
        public void Shake(Vector3 pos, float factor = 1)
        {
            Vector3[] aryCorners = NGUITools.GetWorldCorners(Camera.main);

            // The code uses corner 0 for the lower-left, corner 2 for the right edge and corner 1
            // for the top edge.
            if (pos.x <= aryCorners[0].x ||
                    pos.x >= aryCorners[2].x ||
                    pos.y <= aryCorners[0].y ||
                    pos.y >= aryCorners[1].y)
            {
                return;
            }

            Vector3 vPos = (aryCorners[0] + aryCorners[2]) / 2;
            float fFactor = 1 - Util2D.Distance2D(pos, vPos) / Util2D.Distance2D(aryCorners[0], vPos);
            if (fFactor < 0)
            {
                return;
            }

            iTween.ShakePosition(gameObject, UI_iTween.HashX("amount", m_shakeAmount * factor * fFactor, "time", 0.25f));
        }

        void MoveByDragMiddleButton()
        {
            if (Input.GetMouseButton(2))
            {
                float fMoveX = Input.GetAxis("Mouse X") * moveStep;
                float fMoveY = Input.GetAxis("Mouse Y") * moveStep;
                if (mCacheTrans)
                {
                    Vector3 vPos = CameraPosition + new Vector3(-fMoveX, -fMoveY, 0);
                    // A step that would leave the unzoomed move rect is dropped entirely rather
                    // than clamped.
                    if (CameraMoveRect.Contains(new Vector2(vPos.x, vPos.y)))
                    {
                        CameraPosition = vPos;
                    }
                }
            }
        }

        /// <summary>
        /// The single place a zoom factor is applied. For example, with a range of 0.5..1.5, a
        /// request of 2 becomes 1.5; the value goes to both cameras and fires OnCameraZoom through
        /// ZoomFactor.
        /// </summary>
        private void UpdateCameraFactor(float ft)
        {
            mZoomfacOfTk2dCam = Mathf.Clamp(ft, m_ZoomFactorMin, m_ZoomFactorMax);


            if (mCacheTk2dCam)
            {
                ZoomFactor = mZoomfacOfTk2dCam;
                if (mCacheTacticsTk2dCam)
                {
                    mCacheTacticsTk2dCam.ZoomFactor = ZoomFactor;
                }
            }
        }

        Vector3 ScreenToWorldPoint(Vector3 screenPos)
        {
            float fZoom = ZoomFactor;
            // Screen coordinates are scaled by the zoom factor and projected at the map's Z depth.
            return mCacheCamOfTk2d.ScreenToWorldPoint(new Vector3(screenPos.x * fZoom, screenPos.y * fZoom, SiegeConfig.ZofMap));
        }

        private bool m_followed;
        public bool FollowEnabled
        {
            get
            {
                // Reading this has a side effect: every read reports the result to
                // OnFollowCallback, including reads inside ShouldFollow and FollowX.
                bool retbool = m_followed && !m_isDragging;
                OnFollowCallback(retbool);
                return retbool;
            }
            set
            {
                if (m_followed != value)
                {
                    m_followed = value;
                }
            }
        }

        /// <summary>
        /// When the camera sits on a horizontal limit of the zoomed move rect, it follows only if
        /// the target reaches the top or bottom of the view, or the side it can still scroll
        /// toward; a vertical limit is handled the same way with the axes swapped. Otherwise it
        /// follows when Util2D.IsOutScreen reports the bounds off screen.
        /// </summary>
        private bool ShouldFollow(Bounds b)
        {
            if (!FollowEnabled)
            {
                return false;
            }

            if (mCacheTk2dCam == null)
            {
                return false;
            }

            if(isTweening || m_isDragging)
            {
                return false;
            }

            Vector3 camPos = CameraPosition;

            if (camPos.x <= mCamMoveRectAfterZoom.xMin || camPos.x >= mCamMoveRectAfterZoom.xMax)
            {
                Vector3[] corners = NGUITools.GetWorldCorners(Camera.main);

                if (b.max.y >= corners[1].y)
                {
                    return true;
                }

                if (b.min.y <= corners[0].y)
                {
                    return true;
                }

                if (camPos.x <= mCamMoveRectAfterZoom.xMin)
                {
                    return b.max.x >= corners[2].x;
                }
                return b.min.x <= corners[0].x;
            }
            else if (camPos.y <= mCamMoveRectAfterZoom.yMin || camPos.y >= mCamMoveRectAfterZoom.yMax)
            {
                Vector3[] corners = NGUITools.GetWorldCorners(Camera.main);

                if (b.max.x >= corners[2].x)
                {
                    return true;
                }

                if (b.min.x <= corners[0].x)
                {
                    return true;
                }

                if (camPos.y <= mCamMoveRectAfterZoom.yMin)
                {
                    return b.max.y >= corners[1].y;
                }
                return b.min.y <= corners[0].y;
            }

            return Util2D.IsOutScreen(b);
        }

        /// <summary>
        /// Nudges the camera instantly by offPos on each axis where the bounds touch a view edge
        /// and offPos points outward. One extra unit is added when the bounds are more than 10
        /// units past that edge. For example, b.min.x 12 units left of the view and offPos.x -3
        /// move the camera 4 units left.
        /// </summary>
        public void FollowX(Bounds b, Vector3 offPos)
        {
            if (m_DisableCameraFollow)
            {
                return;
            }

            if (!m_followed && !m_isDragging && !isTweening)
            {
                // Follow mode is only switched on while idle, and only if the target is currently
                // on screen; a target already off screen does not capture the camera.
                FollowEnabled = !Util2D.IsOutScreen(b);
            }
            if (!FollowEnabled || mCacheTk2dCam == null || isTweening || m_isDragging)
            {
                return;
            }

            Vector3 camPos = CameraPosition;
            Vector3[] corners = NGUITools.GetWorldCorners(Camera.main);

            if (b.min.x <= corners[0].x && offPos.x < 0)
            {
                camPos.x += offPos.x;
                if (b.min.x < corners[0].x - 10)
                {
                    camPos.x -= 1;
                }
            }
            else if (b.max.x >= corners[2].x && offPos.x > 0)
            {
                camPos.x += offPos.x;
                if (b.max.x > corners[2].x + 10)
                {
                    camPos.x += 1;
                }
            }

            if (b.min.y <= corners[0].y && offPos.y < 0)
            {
                camPos.y += offPos.y;
                if (b.min.y < corners[0].y - 10)
                {
                    camPos.y -= 1;
                }
            }
            else if (b.max.y >= corners[2].y && offPos.y > 0)
            {
                camPos.y += offPos.y;
                if (b.max.y > corners[2].y + 10)
                {
                    camPos.y += 1;
                }
            }

            MoveTo(camPos, 0, true);
        }

        public void Follow(Bounds b, Vector3 toPos)
        {
            if (m_DisableCameraFollow)
            {
                return;
            }

            if (!m_followed && !m_isDragging && !isTweening)
            {
                FollowEnabled = !Util2D.IsOutScreen(b);
            }
           

            if (!ShouldFollow(b))
            {
                return;
            }

            // Tweens over 0.7 seconds and keeps follow mode on; TweenMoveTo clamps the target into
            // the zoomed move rect.
            MoveTo(toPos, 0.7f, true);
        }

        public float ZoomFactor
        {
            // Reads and writes the tk2d camera directly, without a null check.
            get { return mCacheTk2dCam.ZoomFactor; }
            set
            {
                mCacheTk2dCam.ZoomFactor = value;
                OnCameraZoom(value);
            }
        }

        public void MoveTo(Vector3 pos, float duration = 0.2f)
        {
            MoveTo(pos,duration, false);
        }
        public void MoveTo(Vector3 pos, float duration, bool bFollow)
        {
            if (mCacheTk2dCam == null)
            {
                return;
            }

            // Each move overwrites follow mode, and any running camera tween is cut off before the
            // new one starts.
            FollowEnabled = bFollow;
            TweenStop();
            TweenMoveTo(pos, duration);
        }

        public void MoveBy(Vector3 pos, float duration)
        {
            // pos is an offset from the current position, and follow mode is switched off.
            MoveTo(pos + transform.position, duration, false);
        }

        ///////////////////////////////////////////////
        // begin with iTween

        protected string tweenName = "CameraTween";
        private bool isTweening = false;

        void TweenStop()
        {
            if (isTweening)
            {
                iTween.StopByName(gameObject, tweenName);
            }
            isTweening = false;
        }

        void TweenMoveTo(Vector3 pos, float t)
        {
            if (mAdapterOnPhone != AdapterOnPhoneState.End)
            {
                mAdapterPosOnPhone = pos;
                return;
            }

            // The target is clamped into the zoomed move rect, and the camera's own z is kept so
            // the tween never changes depth.
            Vector3 retPos = FixPositionInRect(pos, mCamMoveRectAfterZoom);
            retPos.z = CameraPosition.z;

            if (t > 0f)
            {
                // isTweening stays true until iTween calls OnTweenDone on completion; TweenStop
                // clears it when a tween is cut off.
                isTweening = true;
                iTween.MoveTo(gameObject, UI_iTween.HashX("name", tweenName, "position", retPos, "time", t, "oncomplete", "OnTweenDone", "oncompletetarget", gameObject, "easetype", iTween.EaseType.easeInOutQuart));
            }
            else
            {
                CameraPosition = retPos;
            }
        }

        void OnTweenDone() { isTweening = false; }
        // end with iTween
        ///////////////////////////////////////////////

        private bool m_ignorTouch = false;
        public bool IgnorTouch
        {
            set { m_ignorTouch = value; }
            // Also true while a camera tween runs, so drags and the ZoomMin/ZoomMax buttons are
            // ignored during moves.
            get { return m_ignorTouch || isTweening; }
        }

        private bool m_isDragging;

        [HideInInspector]
        public bool m_DisableCameraFollow = false;
        TiltShiftHdr m_TiltShitHdr = null;

        /// <summary>
        /// Cancels a running fade-out, enables the effect and, after 1.1 seconds, raises blurArea
        /// by 0.7 every 0.04 seconds until it reaches 8.
        /// </summary>
        public void openBlur()
        {
            if (null == m_TiltShitHdr)
            {
                return;
            }
            this.CancelInvoke("subBlur");
            m_TiltShitHdr.enabled = true;
            InvokeRepeating("addBlur", 1.1f, 0.04f);
        }
        public void closeBlur()
        {
            if (null == m_TiltShitHdr)
            {
                return;
            }
            this.CancelInvoke("addBlur");
            m_TiltShitHdr.enabled = true;
            InvokeRepeating("subBlur", 1.1f, 0.04f);
        }
        void addBlur()
        {
            // The Mathf.Min cap makes blurArea land on exactly 8, so the equality test below is
            // met; for example, from 1 it takes 10 steps.
            m_TiltShitHdr.blurArea = Mathf.Min(8, m_TiltShitHdr.blurArea + 0.7f);
            if (m_TiltShitHdr.blurArea == 8)
            {
                this.CancelInvoke("addBlur");
            }

        }
        void subBlur()
        {

            // The floor at 1 makes the equality test reachable; the effect is disabled only when
            // the fade-out completes.
            m_TiltShitHdr.blurArea = Mathf.Max(1, m_TiltShitHdr.blurArea - 0.7f);
            if (m_TiltShitHdr.blurArea == 1)
            {
                m_TiltShitHdr.enabled = false;
                this.CancelInvoke("subBlur");
            }

        }
        #region new move rect code

        public Rect CameraRect
        {
            get { return m_camRects[Mathf.Max(0, m_currentMapLevel-1)]; }
        }

        public Rect CamMoveRectAfterZoom
        {
            get { return mCamMoveRectAfterZoom; }
        }

        public Rect CameraMoveRect
        {
            get { return mCameraMoveRect; }
        }

        /// <summary>
        /// Example: a 2048x1536 map rect with a 1024x768 native view gives a move rect of 1024x768,
        /// and m_ZoomFactorMin = max(0.5, 0.5) = 0.5, the smallest factor at which the view still
        /// fits inside the map.
        /// </summary>
        void InitRects()
        {
            InitCameraMoveRect();
            mCamMoveRectAfterZoom = CameraMoveRect;

            float fx = NativeResolution.x / CameraRect.size.x;
            float fy = NativeResolution.y / CameraRect.size.y;
            m_ZoomFactorMin = Mathf.Max(fx, fy);
        }

        void InitCameraMoveRect()
        {
            Rect cameraRect = CameraRect;
            // The camera centre may range over the map size less one view, so at zoom 1 the view
            // edges never leave the map.
            mCameraMoveRect.size = cameraRect.size - NativeResolution;
            mCameraMoveRect.center = cameraRect.center;
        }

        void CalcCameraMoveSizeAfterZoom()
        {
            // Map rect less the zoomed view size, floored at 0 for maps smaller than the view.
            Vector2 calcSize = CameraRect.size - NativeResolution / mZoomfacOfTk2dCam;
            calcSize.x = Mathf.Max(calcSize.x, 0);
            calcSize.y = Mathf.Max(calcSize.y, 0);
            mCamMoveRectAfterZoom.size = calcSize;
        }

        /// <summary>
        /// Recomputes the zoomed rect around the unzoomed centre, then clamps the current position
        /// into it; every zoom change must be followed by this.
        /// </summary>
        void FixMoveRect()
        {
            CalcCameraMoveSizeAfterZoom();
            mCamMoveRectAfterZoom.center = CameraMoveRect.center;

            FixCameraPosition(mCamMoveRectAfterZoom);
        }

        void FixCameraPosition(Rect rect)
        {
            FixCameraPosition(CameraPosition, rect);
        }

        void FixCameraPosition(Vector3 pos, Rect rect)
        {
            if (mCacheTk2dCam)
            {
                CameraPosition = FixPositionInRect(pos, rect);
            }
        }

        Vector3 FixPositionInRect(Vector3 toPos, Rect rect)
        {
            Vector3 ret = toPos;

            // A zero-width or zero-height rect pins that axis to rect.x or rect.y, which equals
            // the centre in that case; z is left as given.
            ret.x = Mathf.Clamp(ret.x, rect.x, rect.x + rect.width);
            ret.y = Mathf.Clamp(ret.y, rect.y, rect.y + rect.height);

            return ret;
        }

        private Rect mCameraMoveRect = new Rect();
        private Rect mCamMoveRectAfterZoom;

        public Vector3 CameraPosition
        {
            get { return transform.position; }
            set
            {
                // Position writes never change depth, which keeps the z of -500 set in Awake.
                value.z = transform.position.z;
                transform.position = value;
            }
        }

        private Vector3 mFirstPos = Vector3.zero;

        public Vector3 firstPosition
        {
            get { return mFirstPos; }
            set
            {
                // Setting this re-runs InitCameraPosition, so in the scout, visit and edit modes
                // the camera jumps there immediately.
                mFirstPos = value;
                InitCameraPosition();
            }
        }

        #endregion new move rect code
        #region old move rect code

        public Vector2 TargetResolution
        {
            get
            {
                if (mCacheTk2dCam)
                {
                    return mCacheTk2dCam.TargetResolution;
                }
                return Vector2.zero;
            }
        }

        public Vector2 NativeResolution
        {
            get
            {
                if (mCacheTk2dCam)
                {
                    var ret = mCacheTk2dCam.NativeScreenExtents.size;

                    var p = (float)mCacheCamOfTk2d.pixelWidth / (float)mCacheCamOfTk2d.pixelHeight;
                    var o = ret.x / ret.y;
                    // On screens wider than the native extents, the width grows to the screen's
                    // aspect while the height stays. For example, 1024x768 extents on a 2340x1080
                    // screen give 2340 * 768 / 1080 = 1664 by 768.
                    if (p > o)
                    {
                        ret.x = (float)mCacheCamOfTk2d.pixelWidth * ret.y / (float)mCacheCamOfTk2d.pixelHeight;
                    }
                    return ret;
                }
                return Vector2.zero;
            }
        }

        public Rect NativeSceneRect
        {
            get
            {
                var rect = new Rect();
                var moveRect = CameraMoveRect;
                // Adds one view back onto the unzoomed move rect, giving the map area reachable at
                // zoom 1.
                rect.size = moveRect.size + NativeResolution;
                rect.center = CameraMoveRect.center;
                return rect;
            }
        }

        public Rect CameraRenderRect
        {
            get
            {
                var rect = new Rect();
                // Area the view can cover at the current zoom; it equals the map rect unless the
                // view is larger than the map on some axis, where the move size was floored at 0.
                rect.size = mCamMoveRectAfterZoom.size + NativeResolution / mZoomfacOfTk2dCam;
                rect.center = mCamMoveRectAfterZoom.center;
                return rect;
            }
        }
        #endregion old move rect code

        public void ResetTouch()
        {
            m_isDragging = false;
        }

        public void StartDrag(Vector2 touchPos)
        {
            if (IgnorTouch)
            {
                return;
            }

            if (mCacheCamOfTk2d)
            {
                mLastTouchPos = ScreenToWorldPoint(touchPos);
            }

            m_isDragging = true;
            FollowEnabled = false;
            TweenStop();
        }

        public void Drag(Vector2 touchPos)
        {
            if (IgnorTouch)
            {
                return;
            }
            if (!m_isDragging)
            {
                return;
            }

            if (mCacheCamOfTk2d)
            {
                Vector3 currPos = ScreenToWorldPoint(touchPos);
                // Moves the camera opposite to the finger's world movement, so the world point
                // first touched stays under the finger; positions outside the zoomed rect are
                // clamped per axis.
                Vector3 d0 = CameraPosition - currPos + mLastTouchPos;

                if (mCamMoveRectAfterZoom.Contains(new Vector2(d0.x, d0.y)))
                {
                    CameraPosition = d0;
                }
                else
                {
                    d0.x = Mathf.Clamp(d0.x, mCamMoveRectAfterZoom.xMin, mCamMoveRectAfterZoom.xMax);
                    d0.y = Mathf.Clamp(d0.y, mCamMoveRectAfterZoom.yMin, mCamMoveRectAfterZoom.yMax);
                    CameraPosition = d0;
                }

                // Re-sampled after the move because the same screen point now maps to a different
                // world point.
                mLastTouchPos = ScreenToWorldPoint(touchPos);
            }
        }

        public void StopDrag(Gesture gesture)
        {
            // Cleared before the IgnorTouch check so a drag always ends, even during a tween.
            m_isDragging = false;

            if (IgnorTouch)
            {
                return;
            }

            //data report : can't colect the positon change per frame
            if (_evt != null)
            {
                _evt.Collect(CameraControlEvent.Category.Move, gesture.swipeLength);
            }
        }

        public void ZoomIn(Gesture gesture)
        {
            float fZoom;
            Vector2 cameraSize = mCamMoveRectAfterZoom.size;
            // A zero width or height means the view already spans the map on that axis, so
            // lowering the factor further is refused.
            if (cameraSize.x <= 0 || mCamMoveRectAfterZoom.size.y <= 0)
            {
                return;
            }

            {
                // Lowering the factor widens the view. For example, 0.025 * 100 pinch * 0.016 s
                // takes 0.04 off the factor.
                fZoom = mZoomfacOfTk2dCam - GetZoomSpeed(gesture);
            }

            ZoomAndFitRect(fZoom);
        }

        public void ZoomOut(Gesture gesture)
        {
            // Raising the factor narrows the view; ZoomIn's check is not applied here, and the
            // clamp in UpdateCameraFactor caps it.
            float fZoom = mZoomfacOfTk2dCam + GetZoomSpeed(gesture);
            ZoomAndFitRect(fZoom);
        }

        float GetZoomSpeed(Gesture gesture)
        {
            return mZoomSpeed * gesture.deltaPinch * gesture.deltaTime;
        }

        void ZoomAndFitRect(float ft)
        {
            UpdateCameraFactor(ft);
            FixMoveRect();
        }

        public void ZoomMin()
        {
            if (IgnorTouch)
            {
                return;
            }
            if (mZooming)
            {
                return;
            }
            Zoom(m_ZoomFactorMin);
            //data report
            if (_evt != null)
            {
                // Zoom has only started the animation here, so the reported value is the factor
                // from before it.
                _evt.Collect(CameraControlEvent.Category.Zoom, mZoomfacOfTk2dCam);
            }
        }

        public void ZoomMax()
        {
            if (IgnorTouch)
            {
                return;
            }
            if (mZooming)
            {
                return;
            }
            // Targets a factor of 1.0, the native zoom, which UpdateCameraFactor still clamps into
            // the current range as the animation runs.
            Zoom(1.0f);
            //data report
            if (_evt != null)
            {
                _evt.Collect(CameraControlEvent.Category.Zoom, mZoomfacOfTk2dCam);
            }
        }

        /// <summary> 相机缩放回调  </summary>
        public Action<float> OnCameraZoom = (float a) => { };

        /// <summary>
        /// Defaults to an empty lambda so FollowEnabled can invoke it without a null check.
        /// </summary>
        public Action<bool> OnFollowCallback = (bool a) => { };
        
        /// <summary>
        /// Obtained in Start; drag and zoom reports are skipped while it is null.
        /// </summary>
        private  CameraControlEvent _evt;
    }

}
