/*
 * Shows an edge-of-screen marker for one team whose bounds have left the main camera view. Each
 * LateUpdate tests visibility, which also refreshes the camera's world corners. Calc then measures
 * how far the team lies outside those corners, and the IsOut tests pick a TeamSide from the
 * UI_TeamIcons manager. That side places and rotates the icon, and Show recolours it and writes
 * the unit count. Static events report creation, destruction, clicks, presses and drags to any
 * subscriber.
 */
using UnityEngine;
using System;
using valriren;
namespace valriren.UI
{
    public class UI_TeamIcon : MonoBehaviour
    {
        /// <summary>
        /// Pixel rectangle of the main camera, filled in Awake. cx is the horizontal centre, for
        /// example 640 for a 1280-pixel-wide view, since left is 0.
        /// </summary>
        private struct ScreenInfo
        {
            public float left, right, top, bottom;
            public float cx;

            public override string ToString()
            {
                return string.Format ("[{0},{1},{2},{3},{4}]", left, right, top, bottom, cx);
            }
        }

        const float mCameraDuration = 0.2f;

        /// <summary>
        /// Each event starts as an empty delegate so it can be invoked with no subscribers and no
        /// null check.
        /// </summary>
        public static Action<Team> OnTeamIconClick = delegate{};
        public static Action<Team> OnTeamIconPressed = delegate{};
        public static Action OnTeamIconStartDrag = delegate{};
        public static Action<Vector2> OnTeamIconDrag = delegate{};
        public static Action<Vector2> OnTeamIconStopDrag = delegate{};
        public static Action<UI_TeamIcon> OnTeamIconCreate = delegate{};
        public static Action<UI_TeamIcon> OnTeamIconDestroy = delegate{};

        ScreenInfo mScreen;
        bool mShow = false;

        Vector3 mTeamPos;
        Vector3 mOffset;
        /// <summary>
        /// Refreshed by IsInScreen. Calc reads index 0 as the lower-left and index 2 as the
        /// upper-right corner, so IsInScreen must run before Calc.
        /// </summary>
        Vector3[] mCorners;

        
        public UISprite m_bgSprite;
        public UISprite m_iconSprite;
        public UISprite m_statusSprite;
        public UISprite m_arrowSprite;
        public UILabel m_label;
        public Transform m_fixRotateTrans;

        public Color m_idleColor = Color.white;
        public Color m_atkColor = Color.white;
        public Color m_moveColor = Color.white;

        Transform mCacheTrans;
        Camera mCacheMainCam;
        TeamSide mSide;
        /// <summary>
        /// Set by UI_TeamIcons when it handles OnTeamIconCreate. LateUpdate reads its sides from
        /// here.
        /// </summary>
        UI_TeamIcons mTeamIcons;
        public GameObject m_TeamContainer;
        public BoxCollider m_collider;

        UITeamIconType mCacheTeamIconType;

        CameraController mCacheCamController;

        public bool IsShow {
            get { return mShow; }
        }

        public Vector2 ScreenPos {
            get { return UICamera.mainCamera.WorldToScreenPoint (mCacheTrans.position); }
        }
        private Team mTeam;
        private UI_Team mTeamUI;

        /// <summary>
        /// A team counts as on screen when its projected bounds overlap the pixel rectangle at all,
        /// so a partly visible team hides its icon.
        /// </summary>
        private bool IsInScreen {
            get {
                mCorners = NGUITools.GetWorldCorners (mCacheMainCam);
                var bds = mTeamUI.CurrentBounds;
                var min = (Vector2)mCacheMainCam.WorldToScreenPoint (bds.min);
                var max = (Vector2)mCacheMainCam.WorldToScreenPoint (bds.max);
                bool b1 = max.x < mScreen.left || min.x > mScreen.right || max.y < mScreen.bottom || min.y > mScreen.top;
                if (b1) {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Orders icons by higher team y first, then by x ascending. For example, an icon at y 5
        /// compared with one at y 3 gives 3.CompareTo(5) = -1, so it sorts first.
        /// </summary>
        public int CompareY(UI_TeamIcon other)
        {
            var me=mTeamPos;
            var t = other.mTeamPos;
            var d = t.y.CompareTo(me.y);
            if (d == 0) {
                return me.x.CompareTo (t.x);
            }
            return d;
        }

        public int CompareX (UI_TeamIcon other)
        {
            var me=mTeamPos;
            var t = other.mTeamPos;
            var d = me.x.CompareTo(t.x);
            if (d == 0) {
                return t.y.CompareTo (me.y);
            }
            return d;
        }

        /// <summary>
        /// Stores in mOffset how far the team position overshoots the view corners on each axis and
        /// leaves in-range axes at zero. For example, x 12 with a right corner at x 10 gives
        /// offset.x 2.
        /// </summary>
        public void Calc ()
        {
	        if (!mTeam) {
		        return ;		
	        }

            mOffset = Vector3.zero;
            mTeamPos = mTeamUI.TeamPosition;
            if (mTeamPos.x < mCorners [0].x) {		          
                mOffset.x = mTeamPos.x - mCorners [0].x;
            } else if (mTeamPos.x > mCorners [2].x) {	           
                mOffset.x = mTeamPos.x - mCorners [2].x;
            }

            if (mTeamPos.y < mCorners [0].y) {		           
                mOffset.y = mTeamPos.y - mCorners [0].y;
            } else if (mTeamPos.y > mCorners [2].y) {		           
                mOffset.y = mTeamPos.y - mCorners [2].y;
            }
        }

        /// <summary>
        /// Returns true when the horizontal overshoot is at least the vertical one and the point is
        /// past the right edge. It also returns true when the screen y is negative and the point is
        /// right of cx; the &lt;= in IsOutLeft splits that second case at cx with no overlap.
        /// </summary>
        public bool IsOutRight (Vector2 sp)
        {
            return (Mathf.Abs(mOffset.x) >= Mathf.Abs(mOffset.y) && sp.x > mScreen.right)
                    || (sp.y < 0 && sp.x > mScreen.cx);
        }

        public bool IsOutLeft (Vector2 sp)
        {
            return (Mathf.Abs(mOffset.x) >= Mathf.Abs(mOffset.y) && sp.x < mScreen.left) 
                    || (sp.y < 0 && sp.x <= mScreen.cx);
        }

        /// <summary>
        /// Top and bottom apply only when the vertical overshoot is strictly larger, so equal
        /// offsets, including both zero, are left to the left and right tests.
        /// </summary>
        public bool IsOutTop (Vector2 sp)
        {         
            return Mathf.Abs(mOffset.x) < Mathf.Abs(mOffset.y) && sp.y > mScreen.top;
        }

        public bool IsOutButtom (Vector2 sp)
        {
            return Mathf.Abs(mOffset.x) < Mathf.Abs(mOffset.y) && sp.y < mScreen.bottom;
        }

        public void SetTeamIconsManager (UI_TeamIcons m)
        {
            mTeamIcons = m;
        }

        void Awake ()
        {       
            mCacheTrans = transform;
            mCacheMainCam = Camera.main;		

            if (mCacheCamController == null) {
                mCacheCamController = CameraController.instance;
            }
		
            // Lets the manager reparent this icon and pass itself in through SetTeamIconsManager.
            OnTeamIconCreate (this);
	
            mScreen = new ScreenInfo () {
                left = 0,
                right = mCacheMainCam.pixelWidth,
                top = mCacheMainCam.pixelHeight,
                bottom = 0,
            };
            mScreen.cx = (mScreen.right - mScreen.left) *0.5f; 
		
        }

        void OnDestroy ()
        {
            OnTeamIconDestroy (this);		
        }

        /// <summary>
        /// Returns null when no battle UI exists. Otherwise the icon is created under TeamIconRoot
        /// and bound to the team.
        /// </summary>
        public static UI_TeamIcon LoadFromPrefab (Team t)
        {
            if (UI_Battle.Instance == null) {
                return null;
            }
            var teamIcon = UtilUI.AddChild<UI_TeamIcon> (UI_Battle.Instance.TeamIconRoot, SiegeConfig.UIPrefab_TeamIcon, false);
            if (teamIcon) {
                teamIcon.BindTeam (t);
            }
            return teamIcon;
        }

        public Vector3 TeamPos {
            get {
                if (mTeamUI) {
                    return mTeamUI.TeamPosition;
                }
                return Vector3.zero;
            }
        }

        void LateUpdate ()
        {
            // IsInScreen is evaluated only when the first two checks pass, and it sets mCorners,
            // which Calc below depends on.
            if (mTeamUI == null || !mTeamUI.CanTouchTactics || IsInScreen) {
                Show (false);
                return;
            }
            Calc ();
            mSide = null;
            // sp is passed on as a Vector2, dropping its depth. Left is tested first, so the
            // earliest matching side wins; if no side matches, the icon keeps its previous shown
            // state.
            var sp = Camera.main.WorldToScreenPoint (mTeamPos);
            if (IsOutLeft (sp)) {
                mSide = mTeamIcons.m_left;
            } else if (IsOutRight (sp)) {
                mSide = mTeamIcons.m_right;
            } else if (IsOutTop (sp)) {
                mSide = mTeamIcons.m_top;
            } else if (IsOutButtom (sp)) {
                mSide = mTeamIcons.m_bottom;
            }
            if (mSide!=null) {
                var pos = Tk2dToUI (mTeamUI.CurrentPosition);
                mSide.Add (this, pos);
                Show ();
            }
        }

        /// <summary>
        /// Projects through the main camera to screen pixels, then unprojects through the UI camera
        /// at its distance from z = 0, and finally flattens z to 0.
        /// </summary>
        Vector3 Tk2dToUI (Vector3 pos)
        {
            var tk2dCam = Camera.main;
            var uiCam = UICamera.mainCamera;
            Vector3 t1 = tk2dCam.WorldToScreenPoint (pos);
            t1.z = Mathf.Abs(uiCam.transform.position.z);
            Vector3 t2 = uiCam.ScreenToWorldPoint (t1);
            t2.z = 0;
            return t2;
        }

        /// <summary>
        /// Counter-rotates m_fixRotateTrans so its content stays upright. For example, 90 on the
        /// icon gives -90 on the child.
        /// </summary>
        public void Show (Vector3 pos, float angle)
        {
            mCacheTrans.localRotation = Quaternion.Euler (0, 0, angle);
            m_fixRotateTrans.localRotation = Quaternion.Euler (0, 0, -angle);
            mCacheTrans.localPosition = pos;
        }

        /// <summary>
        /// Colours are reapplied only when the status changes, and Move uses the idle colour. The
        /// unit count label is refreshed on every call.
        /// </summary>
        void Show ()
        {
            if (!mTeam) {
                this.Show (false);
                return;
            }
            var st = mTeamUI.TeamStatus;
            if (st != mCacheTeamIconType) {
                mCacheTeamIconType = st;
                switch (st) {
                case UITeamIconType.Idle:
                    m_bgSprite.color = m_idleColor;
                    m_arrowSprite.color = m_idleColor;
                    break;
                case UITeamIconType.Attack:
                    m_bgSprite.color = m_atkColor;
                    m_arrowSprite.color = m_atkColor;
                    break;
                case UITeamIconType.Move:
                    m_bgSprite.color = m_idleColor;
                    m_arrowSprite.color = m_idleColor;
                    break;
                }
            }
            m_label.text = mTeam.UnitCount.ToString ();
            this.Show (true);
        }

        /// <summary>
        /// The collider is toggled together with the container, so a hidden icon receives no clicks
        /// or drags.
        /// </summary>
        public void Show(bool toShow)
        {
            mShow = toShow;

            m_TeamContainer.SetActive(toShow);
            m_collider.enabled = toShow;

        }
        private void BindTeam(Team t)
        {
            mTeam = t;
            mTeamUI = t.UI;
        }

        public UITeamIconType TeamStatus {
            get { return mCacheTeamIconType; }
        }

        public void SetIcon (string icon)
        {
            if (!String.IsNullOrEmpty (icon)) {
                m_iconSprite.spriteName = icon;
            }
        }

        public void SetColor (Color c)
        {
			
        }

        #region "prefab Event handle"

        /// <summary>
        /// The camera controller is fetched lazily. Without one, neither the camera move nor the
        /// click event happens. The event is raised even when no team is bound.
        /// </summary>
        void OnClick ()
        {
            if (mCacheCamController == null) {
                mCacheCamController = CameraController.instance;
            }
            if (mCacheCamController) {
                if (mTeam) {
                    mCacheCamController.MoveTo (mTeamUI.CurrentPosition, mCameraDuration);
                }
                OnTeamIconClick (mTeam);
            }
        }

        /// <summary>
        /// Fires only on press-down and only when a team is bound.
        /// </summary>
        void OnPress (bool bPress)
        {
            if (bPress && mTeam) {
                OnTeamIconPressed (mTeam);
            }
        }

        void OnDragStart ()
        {
            OnTeamIconStartDrag ();
            if (mTeamUI) {
                mTeamUI.IsDragFromMe = true;
            }
        }

        /// <summary>
        /// Drag positions are raw mouse screen pixels, not UI coordinates.
        /// </summary>
        void OnDrag ()
        {
            Vector2 pos = Input.mousePosition;
            OnTeamIconDrag (pos);
        }

        void OnDragEnd ()
        {
            Vector2 pos = Input.mousePosition;
            OnTeamIconStopDrag (pos);
        }
        #endregion
    }


}
