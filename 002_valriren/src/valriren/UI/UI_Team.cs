/*
 * Keeps an on-screen box around one team's units and drives the team's selection look, leader head
 * marker, drag arrow and camera following. In each LateUpdate, while the owning Team has units,
 * CalcTeamVectors merges the bounds of live units into a rectangle, moves this transform to its
 * center and resizes the BoxCollider. The overlap, proximity, polygon and line methods read those
 * cached values. Selection changes go through SelectUnits, which pushes the selected state and
 * color to every unit and its circle. Init creates the team-bar and minimap icons only for the
 * local player's team, and Start disables the component for other teams so their per-frame work
 * stops.
 */
using System.Collections.Generic;
using valriren;
using UnityEngine;

namespace valriren.UI
{
    public class UI_Team : MonoBehaviour
    {
        /// <summary>
        /// Movement per axis, in world units, that counts as the team moving in that direction when
        /// CameraFollow picks margins; smaller moves keep the previous margins.
        /// </summary>
        private const float mViewOffsetOne = 1.0f;
        /// <summary>
        /// Camera margins around the team box: CameraFollow places the larger one on the side the
        /// team moves toward and the smaller one on the trailing side.
        /// </summary>
        private static readonly Vector3 mOffsetMax = new Vector3(600, 400, 0);
        private static readonly Vector3 mOffsetMin = new Vector3(300, 200, 0);

        public UI_ArrowLine m_arrowLine;
        public tk2dSprite m_headSprite;
        public tk2dSprite m_iconSprite;
        public LineRenderer m_lineRenderer;
        public Transform m_leaderTrans;
        private GameObject mLeaderGO;
        private Team Owner;
        private TeamLeaderInBattle mConfig;
        private UI_TeamIcon mCacheIcon;
        private bool mTeamSelected;
        /// <summary>
        /// Current margins for the max (right/top) and min (left/bottom) edges; CameraFollow swaps
        /// their x or y parts between the two constants by movement direction.
        /// </summary>
        private Vector3 mMaxOffset;
        private Vector3 mMinOffset;
        private UI_MiniMapTeamIcon mMiniMapIcon;
        private int mSeq;
        private bool mShowHead = true;

        /// <summary>
        /// Set once CalcTeamVectors yields a nonzero center and never cleared here, so it stays
        /// true after the units are gone; InPolygon and IsNear read it.
        /// </summary>
        private bool mCalcTag;
        private Transform mCacheTrans;
        private BoxCollider mCacheCollider;
        /// <summary>
        /// Sentinel for no usable bounds: UnitBounds returns it for skipped units, and
        /// CalcTeamVectors skips any result equal to it.
        /// </summary>
        private readonly Bounds mBoundsZero = new Bounds(Vector3.zero, Vector3.zero);
        /// <summary>
        /// Start values for the min/max fold: the left-bottom corner begins at the largest int and
        /// the right-top at the smallest, so the first real bound replaces both.
        /// </summary>
        private readonly Vector3 _maxLB = new Vector3(int.MaxValue, int.MaxValue, 0);
        private readonly Vector3 _minRT = new Vector3(int.MinValue, int.MinValue, 0);

        [HideInInspector]
        public Color m_unselectedColor = Color.gray;
        [HideInInspector]
        public Color m_selectedColor = Color.cyan;

        public bool CanTouchTactics { get; set; }
        /// <summary>
        /// Holds the first unit appended since the last clear; it is cleared on deselect or when
        /// that unit is deleted, and the next AppendUnit fills it again.
        /// </summary>
        private Unit CurrentUnit { get; set; }

        private void Awake()
        {
            mCacheTrans = transform;
            Owner = GetComponent<Team>();
            mCacheCollider = GetComponent<BoxCollider>();
            mMaxOffset = UI_Team.mOffsetMax;
            mMinOffset = UI_Team.mOffsetMin;

            // Keeps the collider's depth from the prefab, because CalcTeamVectors rewrites only
            // the x and y of the collider size and adds this z back.
            mCacheColliderVZ = new Vector3(0, 0, mCacheCollider.size.z);
            CanTouchTactics = true;

            m_lineRenderer.sortingLayerName = "UI";

            mLeaderGO = m_leaderTrans.gameObject;
            // The leader marker starts hidden; ShowHead and Init decide later whether it appears.
            mLeaderGO.SetActive(false);
        }

        private void Start()
        {
            // Computes the box before Init, so the transform is already on the team center when
            // icons are created.
            CalcTeamVectors();
            Init();

            // Other players' teams stop getting LateUpdate here, so only the local team tracks its
            // box every frame.
            if (!IsLocalPlayerTeam)
            {
                enabled = false;
            }
        }

        private void LateUpdate()
        {
            // Runs after units have moved this frame; with no owner or no units the head is hidden
            // and no box is computed.
            if (Owner == null || !Owner.HasUnits)
            {
                ShowHead(false);
                return;
            }

            UpdateWork();
        }

        private void OnDestroy()
        {
            // The team-bar icon is a separate object created in Init, so it is destroyed together
            // with this component.
            if (mCacheIcon)
            {
                GameObject.Destroy(mCacheIcon.gameObject);
                mCacheIcon = null;
            }
        }

        private void Init()
        {
            if (!IsLocalPlayerTeam)
            {
                return;
            }

            // Init runs from Start and again from SetTeamConfig, so each icon is loaded only when
            // it is still missing.
            if (mCacheIcon == null)
            {
                mCacheIcon = UI_TeamIcon.LoadFromPrefab(Owner);
            }

            if (mMiniMapIcon == null)
            {
                mMiniMapIcon = UI_MiniMapTeamIcon.LoadFromPrefab(Owner);
            }

            // In leader mode with a config, the leader's sprites go on the head marker, the
            // team-bar icon and the minimap icon; without both, the marker is hidden.
            if (UI_Mode.TeamLeaderMode && mConfig != null)
            {
                TeamLeader leader = mConfig.teamleader;
                if (leader != null)
                {
                    m_iconSprite.SetSprite(leader.Tk2dSpriteName);
                    mCacheIcon.SetIcon(leader.UISpriteName);
                    mMiniMapIcon.SetIcon(leader.UISpriteName);
                }
                return;
            }

            mLeaderGO.SetActive(false);
        }

        public GameObject TeamLeader
        {
            get
            {
                // UI_TeamHoldOn.Create uses this head sprite object as its attach target.
                return m_headSprite.gameObject;
            }
        }

        public void OnSelected()
        {
            if (Owner == null)
            {
                return;
            }

            SelectUnits(true);

            // Replays keep the normal head background instead of the selected one.
            if (m_headSprite && !GameMgr.isReplay())
            {
                m_headSprite.SetSprite("tl_bgS");
            }
        }

        public void OnDeselected()
        {
            CurrentUnit = null;
            SelectUnits(false);

            if (m_headSprite)
            {
                m_headSprite.SetSprite("tl_bg");
            }
        }

        public void DeleteUnit(Unit u)
        {
            if (CurrentUnit == u)
            {
                CurrentUnit = null;
            }

            // OnTeamChanged only acts for a selected local team, where it resets the team
            // manager's audio.
            OnTeamChanged();
        }

        public void AppendUnit(Unit u)
        {
            if (null == CurrentUnit)
            {
                CurrentUnit = u;
            }

            OnTeamChanged();
        }

        public UnityEngine.Vector3 CurrentPosition
        {
            get
            {
                // With units, returns the center cached by the last CalcTeamVectors; otherwise
                // returns the put-in position stored by SetTeamConfig.
                if (Owner && Owner.HasUnits)
                {
                    return mCacheCenter;
                }
                else
                {
                    return Owner.PutInPos;
                }
            }
        }

        public Bounds CurrentBounds
        {
            get
            {
                // Without a collider this returns zero-size bounds at the origin.
                if (mCacheCollider == null)
                {
                    return mBoundsZero;
                }
                else
                {
                    return mCacheCollider.bounds;
                }
            }
        }

        public UITeamIconType TeamStatus
        {
            get 
            {
                UITeamIconType status = UITeamIconType.Idle;

                if (Owner == null)
                {
                    return status;
                }

                List<Unit> units = Owner.TeamUnits;

                // The first unit found attacking or moving decides the status, so an earlier
                // moving unit wins over a later attacking one; units with no battle component are
                // skipped, and the status stays Idle when no unit matches.
                for (int i = 0, imax = units.Count; i < imax; ++i)
                {
                    Unit u = units[i];

                    if (u == null || u.battle == null)
                    {
                        continue;
                    }

                    if (u.battle.isAttackState)
                    {
                        status = UITeamIconType.Attack;
                        break;
                    }

                    if (u.move && u.move.isMoving)
                    {
                        status = UITeamIconType.Move;
                        break;
                    }
                }

                return status;
            }
        }

        public int Seq
        {
            get 
            {
                return mSeq;
            }
            set
            {
                // Renames the object and icon to team_ plus the index, then reapplies the circle
                // index and color for every unit.
                mSeq = value;
                SetIcon(mSeq);
                UpdateTeamCircle();
            }
        }

        public void SetTeamConfig(TeamLeaderInBattle c, Vector3 pos)
        {
            // Stores the config on both the Team and this component, plus the spawn position, then
            // reruns Init so leader sprites are picked from the new config.
            Owner.SetTeamConfig(c);
            mConfig = c;
            Owner.PutInPos = pos;
            this.Init();
        }

        //设置目标点
        public void SetTarget(Vector3 toPos)
        {
            if (mMiniMapIcon)
            {
                mMiniMapIcon.SetTarget(toPos);
            }
        }

        //设置队长的位置
        public void UpdateHeadPosition()
        {
            if (!IsLocalPlayerTeam)
            {
                return;
            }

            // Without a config no head is placed, so the marker keeps its last state.
            if (mConfig == null)
                return;

            List<Unit> units = Owner.TeamUnits;

            if (Owner.HasUnits)
            {
                // The marker sits over the first unit, raised by that unit's hp-bar center height;
                // for example, a unit at y 120 with hpCenter.y 40 puts the head at y 160.
                Vector3 pos = units[0].unitTransform.position;
                pos.y += units[0].ui.hpCenter.y;
                m_leaderTrans.position = pos;
                ShowHead(true);
            }
            else
            {
                ShowHead(false);
            }
        }

        private bool IsLocalPlayerTeam
        {
            get
            {
                return (Owner != null && Owner.player && Owner.player.isLocalPlayer);
            }
        }

        public bool IsSelected
        {
            get
            {
                return mTeamSelected;
            }
            set
            {
                mTeamSelected = value;
            }
        }

        /// <summary>
        /// Left-bottom and right-top corners of the team box from the last CalcTeamVectors, with z
        /// forced to 0.
        /// </summary>
        private Vector3 mCacheVecLB;
        private Vector3 mCacheVecRT;

        private Vector3 mCacheSize;
        public Vector3 Center
        {
            get
            {
                return mCacheCenter;
            }
        }

        private Vector3 mCacheCenter;

        public Vector3 TeamPosition
        {
            get
            {
                return mCacheTrans.position;
            }
        }

        public Color TeamUnitColor()
        {
            return TeamUnitColor(IsSelected);
        }

        public Color TeamUnitColor(bool bSel)
        {
            Color v = Color.white;
            
            if (mConfig != null)
            { 
                v = mConfig.teamleader.SelectedColor;
            }

            // Alpha is 1 when selected and 0.3 otherwise, applied over the leader's selected
            // color, or over white without a config.
            v.a = bSel ? 1.0f : 0.3f;

            return v;
        }

        public void AddUnits(bool bUpdate)
        {
            // Reapplies the current selection so newly added units share it, and turns camera
            // following off.
            SelectUnits(mTeamSelected);
            CamFollow(false);

            if (bUpdate)
            {
                UpdateTeamCircle();
            }
        }

        private Vector3 mCachePosition;
        public void SetIcon(int index)
        {
            // The icon gets the same name, so both objects read as team_ plus the index.
            gameObject.name = "team_" + index;
            if (mCacheIcon)
            {
                mCacheIcon.gameObject.name = gameObject.name;
            }
        }

        //显示英雄头像
        private void ShowHead(bool toShow)
        {
            if (!mShowHead)
            {
                return;
            }

            if (!mLeaderGO)
            {
                UniLog.LogError("m_headSprite NULL");
            }

            // The XOR is true only when the active state differs from the request, so SetActive
            // runs only on a change.
            if (mLeaderGO.activeSelf ^ toShow)
            {
                mLeaderGO.SetActive(toShow);
            }

            // When the config has an area, the area head is told to show while this marker is
            // hidden and to hide while it is shown.
            if (mConfig != null && mConfig.Area)
            {
                mConfig.ShowHeadInArea(!toShow);
            }
        }

        public bool IsDragFromMe
        {
            get;
            set;
        }

        public void SelectUnits(bool bSel)
        {
            // IsSelected is set first, so TeamColor in the loop already returns the new state's
            // color.
            IsSelected = bSel;
            List<Unit> us = Owner.TeamUnits;

            for (int i = 0, imax = us.Count; i < imax; ++i)
            {
                Unit u = us[i];

                if (u == null)
                {
                    continue;
                }

                u.OnSelected(bSel);

                if (u.TeamCircle)
                {
                    u.TeamCircle.color = TeamColor;
                }
            }
        }

        private void OnTeamChanged()
        {
            // Only a selected team of the local player resets audio when its units change.
            if (IsSelected && IsLocalPlayerTeam)
            {
                Player p = Owner.player;
                if (p)
                {
                    TeamManager tm = p.teamManager;
                    if (tm)
                    {
                        tm.ResetAudioOnTeamChanged();
                    }
                }
            }
        }

        private Color TeamColor
        {
            get
            {
                return IsSelected ? m_selectedColor : m_unselectedColor;
            }
        }

        public void UpdateTeamCircle()
        {
            if (!IsLocalPlayerTeam)
            {
                return;
            }

            if (Owner.WillDestroy)
            {
                return;
            }

            // The team index from Seq goes to every unit circle, so circles show which team they
            // belong to.
            int order = Seq;
            List<Unit> units = Owner.TeamUnits;

            for (int i = 0, imax = units.Count; i < imax; ++i)
            {
                Unit u = units[i];

                // Units with a circle get the index and color; units without one are sent the
                // current selection state instead.
                if (u && u.TeamCircle)
                {
                    u.TeamCircle.teamIndeing = order;
                    u.TeamCircle.color = TeamColor;
                }
                else if (u)
                {
                    u.OnSelected(IsSelected);
                }
            }
        }

        private Transform mCacheColliderTrans;
        private Vector3 mCacheColliderVZ;
        private CameraController mCacheCamController;
        public bool InPolygon(Vector3[] points)
        {
            if (!mCalcTag)
            {
                return false;
            }

            // Projects the cached center to the screen and tests it against the polygon, so the
            // points must be screen coordinates; until a box has been computed the result is
            // false.
            bool b = Util2D.IsPointInPolygon(points, Camera.main.WorldToScreenPoint(mCacheCenter)) ;

            return b;
        }

        //计算队伍是否贴着，即与其他队伍是否有重叠
        public bool IsNear(UI_Team other, float dis)
        {
            if (!mCacheCollider || !other || !other.mCacheCollider)
            {
                return false;
            }

            // Recomputes this team's box on demand; the other team is used as it stands.
            if (!mCalcTag)
            {
                CalcTeamVectors();
            }

            Vector3 vec1, vec2;
            Bounds b = mCacheCollider.bounds;
            vec1 = b.center;
            vec2 = other.mCacheCollider.bounds.center;

            // If either team has never had a computed box and both have configs, the result is
            // whether they share an area; otherwise the collider centers are compared in 2D
            // against dis.
            if ((!mCalcTag || !other.mCalcTag) && mConfig != null && other.mConfig != null && mConfig != null)
            {
                return mConfig.Area == other.mConfig.Area;
            }
            else
            {
                return Util2D.Distance2D(vec1, vec2) <= dis;
            }
        }

        public bool IsCross(UnityEngine.Vector3 touchPos1, UnityEngine.Vector3 touchPos2)
        {
            return false;
        }

        public bool Overlaps(UI_Team other)
        {
            if (!mCacheCollider || !other || !other.mCacheCollider)
            {
                return false;
            }

            if (!mCalcTag)
            {
                CalcTeamVectors();
            }

            Bounds a = mCacheCollider.bounds;
            Bounds b = other.mCacheCollider.bounds;

            // Compares the axis-aligned min and max corners of both colliders.
            return Util2D.Overlaps(a.min, a.max, b.min, b.max);
        }

        public bool CheckTouchOnUnit(Vector2 touchPos)
        {
            List<Unit> units = Owner.TeamUnits;

            if (units.Count < 1)
            {
                return false;
            }

            // Picks the BaseUnit under the touch on the team-units layer; the hit counts only if
            // it is one of this team's units and that unit can be touched and is visible.
            BaseUnit u = Util2D.PickExactlyAndEasily<BaseUnit>(touchPos, SiegeConfig.TeamUnitsLayerMask, 46f);

            if (u == null)
            {
                return false;
            }

            for (int i = 0, imax = units.Count; i < imax; ++i)
            {
                Unit x = units[i];

                if (x == null)
                {
                    continue;
                }

                if (x == u)
                {
                    return x.canTouch && x.IsVisible;
                }
            }

            return false;
        }

        public bool CheckTouchOnHead(Vector2 touchPos)
        {
            if (!mShowHead)
            {
                return false;
            }

            GameObject k = Util2D.PickExactlyAndEasily(touchPos, SiegeConfig.UILayerMask, 30f);

            if (k)
            {
                // The picked UI object counts only if its nearest UI_Team parent is the one the
                // Team holds as its UI.
                UI_Team ui = k.GetComponentInParent<UI_Team>();
                if (ui && ui == Owner.UI)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsLocalUnit(BaseUnit u)
        {
            return u != null && u.playerOwner != null && u.playerOwner.isLocalPlayer;
        }

        private Bounds mCameraBounds;

        private CameraController CameraHandler
        {
            get
            {
                // Looks up the controller instance once and caches it for CamFollow and
                // CameraFollow.
                if (mCacheCamController == null)
                {
                    mCacheCamController = CameraController.instance;
                }
                return mCacheCamController;
            }
        }

        public void CamFollow(bool bv)
        {
            // The getter fills mCacheCamController, which the next line then uses directly.
            if (CameraHandler)
            {
                mCacheCamController.FollowEnabled = bv;
            }
        }

        #region 不参与玩法，仅用于显示

        private void UpdateWork()
        {
            CalcTeamVectors();
            // Resizes the collider each frame to the merged box; CurrentBounds, IsNear, Overlaps
            // and DrawLine read it.
            mCacheCollider.size = mCacheSize;

            // With no usable unit the merged center comes out as zero (see CalcTeamVectors), so
            // camera following, the drag line and the head update are skipped.
            if (mCacheCenter == Vector3.zero || mCacheSize == Vector3.zero)
            {
                return;
            }

            if (IsSelected)
            {
                CameraFollow();
            }

            // Recorded after CameraFollow, so next frame CameraFollow compares the new center with
            // this one to get the team's movement.
            mCachePosition = mCacheTrans.position;
            // While a drag starts from this team, the arrow follows the mouse.
            if (IsDragFromMe)
            {
                DrawLine(Input.mousePosition);
            }

            UpdateHeadPosition();
        }

        private void CalcTeamVectors()
        {
            if (Owner == null)
            {
                return;
            }

            // Folds the bounds of each usable unit into a left-bottom/right-top rectangle on x and
            // y.
            mCacheVecLB = _maxLB;
            mCacheVecRT = _minRT;

            List<Unit> units = Owner.TeamUnits;

            for (int i = 0, imax = units.Count; i < imax; ++i)
            {
                Bounds b = UnitBounds(units[i]);

                if (b == mBoundsZero)
                {
                    continue;
                }

                mCacheVecLB.x = Mathf.Min(mCacheVecLB.x, b.min.x);
                mCacheVecLB.y = Mathf.Min(mCacheVecLB.y, b.min.y);
                mCacheVecRT.x = Mathf.Max(mCacheVecRT.x, b.max.x);
                mCacheVecRT.y = Mathf.Max(mCacheVecRT.y, b.max.y);
            }

            mCacheVecLB.z = 0;
            mCacheVecRT.z = 0;
            // The size keeps the collider depth taken in Awake; for example, corners (100,50) and
            // (300,150) give a size of (200,100) plus that depth.
            mCacheSize = mCacheVecRT - mCacheVecLB + mCacheColliderVZ;
            
            // The example above centers at (200,100). With no usable unit, the two sentinels
            // cancel as floats to a zero center, which leaves mCalcTag unchanged.
            mCacheCenter = (mCacheVecRT + mCacheVecLB) / 2;
            if (mCacheCenter != Vector3.zero)
            {
                mCalcTag = true;
            }
            
            // Moving the transform also moves the BoxCollider on the same object onto the new
            // center.
            mCacheTrans.position = mCacheCenter;
        }

        private Bounds UnitBounds(Unit u)
        {
            // Null units, units with no battle component, dead units and units still at the world
            // origin add nothing to the box.
            if (u == null ||
                u.battle == null || 
                u.battle.isDead ||
                u.unitTransform.position == Vector3.zero)
            {
                return mBoundsZero;
            }
            // Prefers the team circle's bounds and falls back to the unit's collider.
            if (u.TeamCircle)
                return u.TeamCircle.CircleBounds;
            else
                return u.GetCachedComponent<Collider>().bounds;
        }

        #endregion

        #region 画线

        public void DrawLine(Vector2 from, Vector2 to)
        {
            // Both screen points are mapped onto the map before the arrow is drawn between them.
            Vector3 ff = Util2D.touchPositionOnMapX(from);
            Vector3 tt = Util2D.touchPositionOnMapX(to);
            DrawLine(ff, tt);
        }

        public void DrawLine(Vector2 touchPos)
        {
            if (Owner == null)
            {
                return;
            }

            // While the team icon is showing, the arrow starts from the icon's screen position
            // instead of the units.
            if (mCacheIcon && mCacheIcon.IsShow)
            {
                this.DrawLine(mCacheIcon.ScreenPos, touchPos);
            }
            else
            {
                Vector3 target = Util2D.touchPositionOnMapX(touchPos);
                // A single unit draws straight from the team position to the target.
                if (Owner.UnitCount == 1)
                {
                    DrawLine(CurrentPosition, target);
                    return;
                }

                Bounds b = mCacheCollider.bounds;
                Vector3 center = mCacheCenter;
                List<Unit> units = Owner.TeamUnits;
                // When the target lies outside the team box, a ray from the center toward the
                // target is tested against the box, and the distance it returns sets a start point
                // offset from the center against the ray direction. Every unit line goes to that
                // point, and the arrow runs from it to the target.
                if (!b.Contains(target))
                {
                    Vector3 dif = target - center;
                    Vector3 dir = dif.normalized;
                    Ray ray = new Ray(center, dir);
                    float dis = 0;
                    if (b.IntersectRay(ray, out dis))
                    {
                        Vector3 newCenter = center - (dir * dis);

                        for (int i = 0, imax = units.Count; i < imax; ++i)
						{
                            Unit u = units[i];

                            if (u == null)
                            {
                                continue;
                            }

							if (u.lineUI)
							{
                                u.lineUI.DrawLine(newCenter);
							}
						}

                        DrawLine(newCenter, target);
                        return;
                    }
                }

                // Otherwise each unit's line goes straight to the target, and the team arrow spans
                // the last world unit before the target along the center-to-target direction.
                for (int i = 0, imax = units.Count; i < imax; ++i)
				{
					Unit u = units[i];

                    if (u == null)
                    {
                        continue;
                    }

					if (u.lineUI)
					{
						u.lineUI.DrawLine(target);
					}

                    DrawLine(target - (target - center).normalized, target);
				}
            }
        }

        public void ClearLine()
        {
            // Undoes both kinds of drawing done by DrawLine: every unit line is cleared and the
            // team arrow is hidden.
            List<Unit> units = Owner.TeamUnits;

            for (int i = 0, imax = units.Count; i < imax; ++i)
            {
                Unit u = units[i];

                if (u == null)
                {
                    continue;
                }

                if (u.lineUI)
                {
                    u.lineUI.ClearLine();
                }
            }
            if (m_arrowLine)
            {
                m_arrowLine.Hide();
            }
        }

        private void DrawLine(Vector3 from, Vector3 to)
        {
            // All arrow drawing ends here; without an arrow line, nothing is drawn.
            if (m_arrowLine)
            {
                m_arrowLine.Show(from, to);
            }
        }

        #endregion

        #region 摄像机跟随

        private void CameraFollow()
        {
            if (!IsSelected)
            {
                return;
            }

            if (!IsLocalPlayerTeam)
            {
                return;
            }

            if (CameraHandler == null)
            {
                return;
            }

            // No following happens until a previous position and a box size exist.
            if (mCachePosition == Vector3.zero || mCacheSize == Vector3.zero)
            {
                return;
            }

            // diff is the team center's movement since the last frame.
            Vector3 diff = mCacheTrans.position - mCachePosition;
            mCameraBounds = mCacheCollider.bounds;

            Vector3 vt = mCameraBounds.min;
            Vector3 vr = mCameraBounds.max;
            vt.z = 0;
            vr.z = 0;

            // For example, moving right by more than 1 puts 600 on the right edge and 300 on the
            // left; moving left swaps them, and moving within ±1 keeps the last choice. The y axis
            // works the same way with 400 and 200.
            if (diff.x > mViewOffsetOne)
            {
                mMaxOffset.x = UI_Team.mOffsetMax.x;
                mMinOffset.x = UI_Team.mOffsetMin.x;
            }
            else if (diff.x < -mViewOffsetOne)
            {
                mMaxOffset.x = UI_Team.mOffsetMin.x;
                mMinOffset.x = UI_Team.mOffsetMax.x;
            }

            if (diff.y > mViewOffsetOne)
            {
                mMaxOffset.y = UI_Team.mOffsetMax.y;
                mMinOffset.y = UI_Team.mOffsetMin.y;
            }
            else if (diff.y < -mViewOffsetOne)
            {
                mMaxOffset.y = UI_Team.mOffsetMin.y;
                mMinOffset.y = UI_Team.mOffsetMax.y;
            }

            vt -= mMinOffset;
            vr += mMaxOffset;
            // Corners (0,0) and (200,100) with margins 300/600 on x and 200/400 on y give a size
            // of (1100,700) before zoom. Only the size is written, so the bounds stay centered on
            // the team box.
            mCameraBounds.size = (vr - vt) * CameraHandler.ZoomFactor;

            // Passes the expanded bounds and this frame's movement to the camera controller.
            mCacheCamController.FollowX(mCameraBounds, mCacheTrans.position - mCachePosition);
        }

        #endregion
    }
}
