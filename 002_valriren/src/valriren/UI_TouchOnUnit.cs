/*
 * Turns touches on the battlefield into unit selection and commands for the local player. UI_Mode
 * selects between two input sets. The new set tracks a down–up sequence to tap single units and
 * show building info on long press. The old set uses single and double taps to select movable
 * friendly units and to order them to move-attack, force-move or focus fire. The selection lives
 * in mUnits, while the touched unit and flag road are kept on the local TeamManager. Repeated
 * commands are filtered by ShouldIgnorCommand, and in the old mode LateUpdate makes the camera
 * follow the selection's bounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using valriren;
using ZenneRex.DataAnalytics.EventModel;


namespace valriren
{
    public class UI_TouchOnUnit : UI_TouchBase
    {
        private const float mViewOffsetFactor = 0.2f;   // 视图偏移系数，视图左右偏移地图0.2
        private const float mViewWidth = 900f;          // 视图宽度
        private const float mViewHeight = 700f;         // 视图高度
        private const float mViewOffsetOne = 1f;        // 视图偏移量用于校正，保证向一个方向前进一定才调整视图
        private Transform mCacheFlagTrans = null;       // 作战单位旗帜缓存
        private GameObject mFlagGO = null;              // 作战单位旗帜游戏对象
        private Player mPlayer = null;
        private TeamManager mTM = null;
        /// <summary>
        /// Analytics collector fetched once in Init; it may be null, so every use checks it.
        /// </summary>
        private CommonTouchEvent _evt;

        /// <summary>
        /// New-mode touch state. m_hasDown marks that a sequence has started. m_touchMe records
        /// whether it began on a touchable, visible unit, and it gates the drag and long-tap
        /// handlers. m_isDraged stops a dragged touch from counting as a tap on release.
        /// </summary>
        private bool m_hasDown = false;
        private bool m_touchMe = false;
        private bool m_isDraged = false;
        /// <summary>
        /// Set from outside. Init makes it the current road only when the local player owns it.
        /// </summary>
        public RoadSign m_FlagAtRoad = null;
        /// <summary>
        /// Unit chosen by the last single tap. A double tap on that same unit widens the selection,
        /// and every double tap resets this to null.
        /// </summary>
        private Unit mUnit = null;


        #region 脚本的逻辑

        /// <summary>
        /// The Flag child stays hidden until HandleOnShowRoadUI shows it.
        /// </summary>
        private void Awake()
        {
            mCacheFlagTrans = UtilExtern.GetComponentInChildrenByName<Transform>(gameObject, "Flag", false);
            if (mCacheFlagTrans)
            {
                mFlagGO = mCacheFlagTrans.gameObject;
            }
            
            if(mFlagGO)
            {
                mFlagGO.SetActive(false);
            }
        }

        /// <summary>
        /// Expects PlayerManager.localPlayer to exist here, because its teamManager is dereferenced
        /// without a check. Both event subscriptions made here are undone in Terminate.
        /// </summary>
        protected override void Init()
        {

            base.Init();

            mPlayer = PlayerManager.localPlayer;
            mTM = mPlayer.teamManager;
            mTM.OnShowRoadUI += HandleOnShowRoadUI;
            
            if(m_FlagAtRoad && IsLocalUnit(m_FlagAtRoad))
            {
                CurrentRoad = m_FlagAtRoad;
            }

            UI_Mode.OnUxModeChanged += HandleOnUxModeChanged;

            this._evt = AnalyticsEvent.Get(AnalyticsEventType.CommonTouch) as CommonTouchEvent;
        }

        protected override void Terminate()
        {
            UI_Mode.OnUxModeChanged -= HandleOnUxModeChanged;

            // The check covers Terminate running when Init never set mTM.
            if (mTM != null)
            {
                mTM.OnShowRoadUI -= HandleOnShowRoadUI;
            }

            base.Terminate();
        }
        #endregion

        #region 触屏事件处理
        /// <summary>
        /// New-mode set: swipe start, move and end, touch down and up, and long-tap start and end,
        /// all at unit priority.
        /// </summary>
        protected override void AddTouchEvents()
        {
            UI_EasyTouchDelegate et = UI_EasyTouchDelegate.Instance;
            if(et)
            {
                et.addTarget(this, EasyTouch.EventName.On_SwipeStart, TouchPriority.Unit);
                et.addTarget(this, EasyTouch.EventName.On_Swipe, TouchPriority.Unit);
                et.addTarget(this, EasyTouch.EventName.On_SwipeEnd, TouchPriority.Unit);
                et.addTarget(this, EasyTouch.EventName.On_TouchDown, TouchPriority.Unit);
                et.addTarget(this, EasyTouch.EventName.On_TouchUp, TouchPriority.Unit);
                
                et.addTarget(this, EasyTouch.EventName.On_LongTapStart, TouchPriority.Unit);
                et.addTarget(this, EasyTouch.EventName.On_LongTapEnd, TouchPriority.Unit);
            }
        }

        private void RegistNewTouchEvents()
        {
            AddTouchEvents();
        }

        /// <summary>
        /// Old-mode set: simple and double tap, touch down and up, and long-tap start and end, with
        /// no swipe events.
        /// </summary>
        private void RegistOldTouchEvents()
        {
            UI_EasyTouchDelegate et = UI_EasyTouchDelegate.Instance;
            if (et)
            {
                et.addTarget(this, EasyTouch.EventName.On_SimpleTap, TouchPriority.Unit);
                et.addTarget(this, EasyTouch.EventName.On_TouchDown, TouchPriority.Unit);
                et.addTarget(this, EasyTouch.EventName.On_TouchUp, TouchPriority.Unit);
                et.addTarget(this, EasyTouch.EventName.On_LongTapStart, TouchPriority.Unit);
                et.addTarget(this, EasyTouch.EventName.On_LongTapEnd, TouchPriority.Unit);
                et.addTarget(this, EasyTouch.EventName.On_DoubleTap, TouchPriority.Unit);
            }
        }

        /// <summary>
        /// Deselects everything and drops all registrations first, so only the chosen mode's events
        /// stay registered.
        /// </summary>
        private void HandleOnUxModeChanged(bool bNew)
        {
            Clear();
            ClearTouchEvents();

            if (bNew)
            {
                RegistNewTouchEvents();
            }
            else
            {
                RegistOldTouchEvents();
            }
        }

        /// <summary>
        /// Only records whether the press hit a unit that is touchable and visible; nothing is
        /// selected until release.
        /// </summary>
        public BaseUnit TouchDownOnUnit(Vector2 touchPos)
        {
            var unit = Util2D.PickExactlyAndEasily<BaseUnit>(touchPos, SiegeConfig.UnitLayerMask, 30f);
            if (unit == null)
            {
                m_touchMe = false;
            }
            else
            {
                m_touchMe = unit.canTouch && unit.IsVisible;
            }

            return unit;
        }

        /// <summary>
        /// Picks again at the release point. A hit becomes the team manager's current unit and is
        /// told it was touched; a miss clears the current unit.
        /// </summary>
        public void TouchUpOnUnit(Vector2 touchPos)
        {
            var unit = Util2D.PickExactlyAndEasily<BaseUnit>(touchPos, SiegeConfig.UnitLayerMask, 30f);
            if( unit && unit.canTouch && unit.IsVisible)
            {
                CurrentUnit = unit;
                unit.OnTouchMe(touchPos, mPlayer);

                if(this._evt != null)
                {
                    this._evt.Collect(CommonTouchEvent.Category.STouch, unit);
                }
            }
            else
            {
                CurrentUnit = null;
            }
        }

        /// <summary>
        /// Only the first down of a sequence picks. Repeated downs before the matching up just
        /// return the cached m_touchMe. The first down returns true whether or not it hit anything.
        /// </summary>
        protected override bool OnTouchDown(Gesture gesture)
        {
            if (!UI_Mode.IsNew)
            {
                return OnTouchDown_Old(gesture);
            }
            
            if(m_hasDown)
            {
                return m_touchMe;
            }
            m_hasDown = true;

            TouchDownOnUnit(gesture.position);

            return true;
        }

        /// <summary>
        /// m_hasDown is cleared before the m_touchMe check, so a press that missed still ends its
        /// sequence. A hit counts as a tap only when no drag started in between.
        /// </summary>
        protected override bool OnTouchUp(Gesture gesture)
        {
            if(!UI_Mode.IsNew)
            {
                return OnTouchUp_Old(gesture);
            }

            if (!m_hasDown)
            {
                return false;
            }
            m_hasDown = false;


            if(!m_touchMe)
            {
                return false;
            }
            m_touchMe = false;

            if(!m_isDraged)
            {
                TouchUpOnUnit(gesture.position);
            }
            m_isDraged = false;

            UI_TouchBase.OnResetTouch();

            return true;
        }

        /// <summary>
        /// Marks the sequence as dragged so OnTouchUp skips the tap. It still returns false.
        /// </summary>
        protected override bool OnDragStart(Gesture gesture)
        {
            if (!m_touchMe)
            {
                return false;
            }

            m_isDraged = true;
            return false;
        }

        protected override bool OnDrag(Gesture gesture)
        {
            if (!m_touchMe)
            {
                return false;
            }

            return false;
        }

        protected override bool OnDragEnd(Gesture gesture)
        {
            if (!m_touchMe)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Needs the press to have started on a unit, but then looks for a Building under the
        /// finger with a separate raycast. If no building is found it returns false and shows
        /// nothing.
        /// </summary>
        protected override bool OnLongTapStart(Gesture gesture)
        {
            if (!m_touchMe)
            {
                return false;
            }

            Building b = Util2D.PickByRaycast<Building>(gesture.position, SiegeConfig.BuildingLayerMask, float.MaxValue);
            if(b == null)
            {
                return false;
            }

            if (UI_ShowInfo.Instance)
            {
                UI_ShowInfo.Instance.Show(gesture.position, b);
            }

            if(this._evt != null)
            {
                this._evt.Collect(CommonTouchEvent.Category.LongPress, b);
            }

            return true;
        }

        /// <summary>
        /// Closing the info panel also resets the shared touch state through
        /// UI_TouchBase.OnResetTouch.
        /// </summary>
        protected override bool OnLongTapEnd(Gesture gesture)
        {
            if (!m_touchMe)
            {
                return false;
            }

            if (UI_ShowInfo.Instance)
            {
                UI_ShowInfo.Instance.Hide();
            }
            UI_TouchBase.OnResetTouch();

            return true;
        }
        #endregion

        /// <summary>
        /// Only m_hasDown is cleared here, so the next down picks again; m_touchMe and m_isDraged
        /// are left as they are.
        /// </summary>
        protected override void HandleOnResetTouch()
        {
            m_hasDown = false;
        }

        #region 逻辑处理

        /// <summary>
        /// Counts a unit as local only when it has an owner and that owner is the local player;
        /// null yields false.
        /// </summary>
        private bool IsLocalUnit(BaseUnit u)
        {
            if (u == null)
            {
                return false;
            }

            return u.playerOwner != null && u.playerOwner.isLocalPlayer;
        }

        /// <summary>
        /// Null is accepted and clears the current road; a flag owned by another player leaves it
        /// unchanged.
        /// </summary>
        private void OnSetFlag(RoadSign r)
        {
            if (r == null || IsLocalUnit(r))
            {
                CurrentRoad = r;
            }
        }

        /// <summary>
        /// Reads and writes go through the team manager, so other code using it sees the same
        /// current unit and road.
        /// </summary>
        private BaseUnit CurrentUnit
        {
            get
            {
                return mTM.CurrentUnit;
            }
            set
            {
                mTM.CurrentUnit = value;
            }
        }

        private RoadSign CurrentRoad
        {
            get
            {
                return mTM.CurrentRoad;
            }
            set
            {
                mTM.CurrentRoad = value;
            }
        }

        /// <summary>
        /// When shown, the flag moves to pos and a line is drawn from the local base building's
        /// ground spawn position to the flag. Hiding removes both the flag and the line.
        /// </summary>
        private void HandleOnShowRoadUI(bool toShow, Vector3 pos)
        {
            if (toShow)
            {
                if (mCacheFlagTrans)
                {
                    mCacheFlagTrans.position = pos;
                }

                if (mFlagGO)
                {
                    mFlagGO.SetActive(true);
                }

                Player p = PlayerManager.localPlayer;
                if (p)
                {
                    Building_Base b = p.baseBuilding as Building_Base;
                    if (b && UI_Draw.Instance)
                    {
                        UI_Draw.Instance.DrawWirelessLine(b.SpawnGroundUnitPosition, mCacheFlagTrans.position);
                    }
                }
            }
            else
            {
                if (mFlagGO)
                {
                    mFlagGO.SetActive(false);
                }

                if (UI_Draw.Instance)
                {
                    UI_Draw.Instance.ClearWirelessLine();
                }
            }
        }

        private bool OnTouchDown_Old(Gesture gesture)
        {
            return false;
        }

        private bool OnTouchUp_Old(Gesture gesture)
        {
            return false;
        }
        #endregion

        #region 指挥动作触摸处理（简单，双击）
        /// <summary>
        /// Three outcomes. A movable local unit replaces the selection and is remembered for a
        /// double tap. Any other touchable unit becomes the current unit. Empty ground or an
        /// untouchable unit clears the current unit and sends the selection to move-attack there.
        /// </summary>
        protected override bool OnSimpleTap(Gesture gesture)
        {
            var unit = Util2D.PickExactlyAndEasily<BaseUnit>(gesture.position, SiegeConfig.UnitLayerMask, 30f);
            // The cast yields null for a BaseUnit that is not a Unit, so such units fall through
            // to the later branches.
            if(CanTactics(unit as Unit))
            {
                mUnit = unit as Unit;
                Clear();
                Add(unit);

                TeamTouchEvent e = AnalyticsEvent.Get(AnalyticsEventType.TeamTouch) as TeamTouchEvent;
                if(e != null)
                {
                    e.Collect(TeamTouchEvent.Category.Select, mUnits, false);
                }
            }
            else if (unit && unit.canTouch)
            {
                CurrentUnit = unit;
                unit.OnTouchMe(gesture.position, mPlayer);

                CommonTouchEvent e = AnalyticsEvent.Get(AnalyticsEventType.CommonTouch) as CommonTouchEvent;
                if (e != null)
                {
                    e.Collect(CommonTouchEvent.Category.STouch, unit);
                }
            }
            else
            {
                CurrentUnit = null;

                // Goes through the static entry, which looks the component up with
                // FindObjectOfType rather than using this instance directly.
                TacticsMoveAttack(gesture.position);
            }

            return true;
        }

        /// <summary>
        /// A double tap on empty ground move-attacks if a unit was just single-tapped, and
        /// force-moves otherwise. Double-tapping that same unit selects nearby friendly units;
        /// another movable local unit replaces the selection. mUnit is cleared at the end in every
        /// case.
        /// </summary>
        protected override bool OnDoubleTap(Gesture gesture)
        {
            var unit = Util2D.PickExactlyAndEasily<BaseUnit>(gesture.position, SiegeConfig.UnitLayerMask, 30f);
            if (unit == null)
            {
                if (mUnit)
                {
                    TacticsMoveAttack(gesture.position);
                }
                else
                {
                    TacticsForceMove(gesture.position);
                }
                CurrentUnit = null;
            }
            else if (mUnit == unit)
            {
                SpreadSelect();

                TeamTouchEvent e = AnalyticsEvent.Get(AnalyticsEventType.TeamTouch) as TeamTouchEvent;
                if (e != null)
                {
                    e.Collect(TeamTouchEvent.Category.Select, mUnits, false);
                }
            }
            else if(CanTactics(unit as Unit))
            {
                Clear();
                Add(unit);

                TeamTouchEvent e = AnalyticsEvent.Get(AnalyticsEventType.TeamTouch) as TeamTouchEvent;
                if (e != null)
                {
                    e.Collect(TeamTouchEvent.Category.Select, mUnits, false);
                }
            }
            else if (unit && unit.canTouch)
            {
                CurrentUnit = unit;
                unit.OnTouchMe(gesture.position, mPlayer);

                CommonTouchEvent e = AnalyticsEvent.Get(AnalyticsEventType.CommonTouch) as CommonTouchEvent;
                if (e != null)
                {
                    e.Collect(CommonTouchEvent.Category.STouch, unit);
                }
            }

            mUnit = null;
            return true;
        }
        #endregion

        #region 选择单位

        /// <summary>
        /// Buffer reused across SpreadSelect calls so the neighbour list is not reallocated each
        /// time.
        /// </summary>
        private List<Unit> mTmpList = new List<Unit>();

        /// <summary>
        /// Only neighbours that pass CanTactics are added.
        /// </summary>
        private void SpreadSelect()
        {
            Clear();

            mTmpList.Clear();
            UnitManager.GetFriendUnitsSpreadly(mUnit, 300f, ref mTmpList);
            foreach(var u in mTmpList)
            {
                if(CanTactics(u))
                {
                    Add(u);
                }
            }
        }

        /// <summary>
        /// A unit can take commands only if it exists, belongs to the local player and has the
        /// canMove mask.
        /// </summary>
        private bool CanTactics(Unit u)
        {
            return u != null && IsLocalUnit(u) && u.CheckMask(UnitMask.canMove);
        }
        #endregion

        #region 指挥操作

        /// <summary>
        /// Static entry points find the first active UI_TouchOnUnit in the scene and do nothing
        /// when there is none.
        /// </summary>
        public static void TacticsFocusFire(BaseUnit target, Vector2 touchPos)
        {
            UI_TouchOnUnit t = FindObjectOfType<UI_TouchOnUnit>();
            if (t)
            {
                t.Tactics_FocusFire(target, touchPos);
            }
        }

        public static void TacticsMoveAttack(Vector2 touchPos, bool showMouseArrow = true)
        {
            UI_TouchOnUnit t = FindObjectOfType<UI_TouchOnUnit>();
            if(t)
            {
                t.Tactics_MoveAttack(touchPos, showMouseArrow);
            }
        }

        private void Tactics_FocusFire(BaseUnit target, Vector2 touchPos)
        {
            // Focus fire is refused for a missing target or for the local player's own units.
            if (!target || IsLocalUnit(target))
            {
                return;
            }

            Vector3 pos = Util2D.touchPositionOnMapX(touchPos);
            // With nothing selected only the none arrow is shown. The analytics event marks
            // ignored repeats with true and sent commands with false.
            if (mUnits.Count < 1)
            {
                MouseArrow.show(MouseArrowType.none, touchPos);
                return;
            }

            if(ShouldIgnorCommand(UnitCommandType.ForceAttack, pos, target))
            {
                TeamTouchEvent e3 = AnalyticsEvent.Get(AnalyticsEventType.TeamTouch) as TeamTouchEvent;
                if (e3 != null)
                {
                    e3.Collect(TeamTouchEvent.Category.FocusFire, mUnits, true);
                }
                return;
            }

            Focus_Fire(target);

            TeamTouchEvent e2 = AnalyticsEvent.Get(AnalyticsEventType.TeamTouch) as TeamTouchEvent;
            if (e2 != null)
            {
                e2.Collect(TeamTouchEvent.Category.FocusFire, mUnits, false);
            }
        }

        private void Tactics_MoveAttack(Vector2 touchPos, bool showMouseArrow = true)
        {
            Vector3 pos = Util2D.touchPositionOnMapX(touchPos);
            if (mUnits.Count < 1)
            {
                MouseArrow.show(MouseArrowType.none, touchPos);
                return;
            }

            // The arrow appears before the repeat check, so an ignored repeat still gets visual
            // feedback.
            if (showMouseArrow)
            {
                MouseArrow.show(MouseArrowType.attack, touchPos);
            }
            if (ShouldIgnorCommand(UnitCommandType.MoveAttack, pos))
            {
                TeamTouchEvent e3 = AnalyticsEvent.Get(AnalyticsEventType.TeamTouch) as TeamTouchEvent;
                if (e3 != null)
                {
                    e3.Collect(TeamTouchEvent.Category.AttackMove, mUnits, true);
                }
                return;
            }

            Move_Attack(pos);

            TeamTouchEvent e2 = AnalyticsEvent.Get(AnalyticsEventType.TeamTouch) as TeamTouchEvent;
            if (e2 != null)
            {
                e2.Collect(TeamTouchEvent.Category.AttackMove, mUnits, false);
            }
        }

        public void TacticsForceMove(Vector2 touchPos)
        {
            Vector3 pos = Util2D.touchPositionOnMapX(touchPos);
            if (mUnits.Count < 1)
            {
                MouseArrow.show(MouseArrowType.none, touchPos);
                return;
            }

            MouseArrow.show(MouseArrowType.move, touchPos);
            if (ShouldIgnorCommand(UnitCommandType.ForceMove, pos))
            {
                TeamTouchEvent e3 = AnalyticsEvent.Get(AnalyticsEventType.TeamTouch) as TeamTouchEvent;
                if (e3 != null)
                {
                    e3.Collect(TeamTouchEvent.Category.ForceMove, mUnits, true);
                }
                return;
            }

            Force_Move(pos);

            TeamTouchEvent e2 = AnalyticsEvent.Get(AnalyticsEventType.TeamTouch) as TeamTouchEvent;
            if (e2 != null)
            {
                e2.Collect(TeamTouchEvent.Category.ForceMove, mUnits, false);
            }
        }

        private void Move_Attack(Vector3 toPos)
        {
            int unitCount = mUnits.Count;
            for (int i = 0; i < unitCount; i++)
            {
                BaseUnit u = mUnits[i];
                // Destroyed entries still in the list fail the Unity truth test and are skipped.
                // Every other entry gets its own command object.
                if (u)
                {
                    u.Command(new UnitCommand_MoveAttack(toPos));
                }
            }
        }

        private void Force_Move(Vector3 toPos)
        {
            int unitCount = mUnits.Count;
            for (int i = 0; i < unitCount; i++)
            {
                BaseUnit u = mUnits[i];
                if (u)
                {
                    u.Command(new UnitCommand_ForceMove(toPos));
                }
            }
        }

        private void Focus_Fire(BaseUnit target)
        {
            // A target without a battle component gets no command.
            if(target == null || target.battle == null)
            {
                return;
            }

            int unitCount = mUnits.Count;
            for (int i = 0; i < unitCount; i++)
            {
                BaseUnit u = mUnits[i];
                if (u)
                {
                    u.Command(new UnitCommand_ForceAttack( target.gameObject ));
                }
            }
        }
        #endregion

        #region 是否忽略指挥动作

        /// <summary>
        /// Ignores a command only when it repeats the last accepted one. A focus fire is a repeat
        /// when the target is the same, at any time. Other commands are repeats within 1 second and
        /// 32 units. Only accepted commands update the cache, so the window is anchored to them.
        /// Example: a move-attack at x=100 at time 5 is accepted. One at x=120 at 5.6 is ignored
        /// (0.6 s, 20 units). One at x=120 at 6.2 is accepted, because 1.2 s have passed since time
        /// 5.
        /// </summary>
        private bool ShouldIgnorCommand(UnitCommandType type, Vector3 pos, UnityEngine.Object target = null)
        {
            const float mToleranceDistance = 32f;   // 距离容忍度
            const float mToleranceTime = 1f;        // 时间容忍度

            if (mUnits.Count < 0)
            {
                return true;
            }

            bool ignor = false;
            if (mCacheLastCommandType == type)
            {
                if (type == UnitCommandType.ForceAttack)
                {
                    ignor = target == mCacheLastTarget;
                }
                else
                {
                    float t = PvpTime.time - mCacheLastCommandTime;
                    var d = Vector3.Distance(pos, mCacheLastPos);

                    ignor = t <= mToleranceTime && d <= mToleranceDistance;
                }
            }

            if (!ignor)
            {
                mCacheLastCommandType = type;
                mCacheLastCommandTime = PvpTime.time;
                mCacheLastPos = pos;
                mCacheLastTarget = target;
            }

            return ignor;
        }

        /// <summary>
        /// Starts at None, so the first move-attack, force-move or focus fire is always accepted.
        /// </summary>
        private UnitCommandType mCacheLastCommandType = UnitCommandType.None;
        private float mCacheLastCommandTime = 0f;
        private UnityEngine.Object mCacheLastTarget = null;
        private Vector3 mCacheLastPos = Vector3.zero;
        #endregion

        #region 操作对象
        /// <summary>
        /// Remove only deselects and leaves the list alone, so the list is emptied separately
        /// afterwards.
        /// </summary>
        private void Clear()
        {
            int c = mUnits.Count;
            for (int i = 0; i < c; i++)
            {
                Remove(mUnits[i]);
            }

            mUnits.Clear();
        }

        /// <summary>
        /// OnSelected(true) is called even for a unit already in the list, but the list never holds
        /// duplicates.
        /// </summary>
        private void Add(BaseUnit u)
        {
            if (u)
            {
                u.OnSelected(true);
                if (!mUnits.Contains(u))
                {
                    mUnits.Add(u);
                }
            }
        }

        private void Remove(BaseUnit u)
        {
            if (u)
            {
                u.OnSelected(false);
            }
        }
        #endregion

        #region MyRegion


        /// <summary>
        /// Old mode only. The selection's bounds are computed, then the camera follows. The centre
        /// is stored afterwards so that CameraFollow reads last frame's centre and sees the
        /// frame-to-frame movement.
        /// </summary>
        private void LateUpdate()
        {
            if (UI_Mode.IsNew)
            {
                return;
            }

            if (mUnits.Count <= 0)
            {
                return;
            }

            // 二维求边界
            CalcVectors();

            // 相机跟随
            CameraFollow();
            
            mCachePosition = mCacheBounds.center;
        }

        Vector3 mCacheVecLB;
        Vector3 mCacheVecRT;

        /// <summary>
        /// The extreme starting values make the first collider set both corners; units without a
        /// collider are skipped. Bounds x 0..10, y 0..4 and x 20..30, y 2..8 give size (30,8,0) and
        /// centre (15,4,0).
        /// </summary>
        void CalcVectors()
        {
            mCacheVecLB = new Vector3(int.MaxValue, int.MaxValue, 0);
            mCacheVecRT = new Vector3(int.MinValue, int.MinValue, 0);

            int count = mUnits.Count;
            for (int i = 0; i < count; i++)
            {
                BaseUnit unit = mUnits[i];
                if (unit == null || unit.GetComponent<Collider>() == null)
                {
                    continue;
                }

                Bounds b = unit.GetComponent<Collider>().bounds;

                mCacheVecLB.x = Mathf.Min(mCacheVecLB.x, b.min.x);
                mCacheVecLB.y = Mathf.Min(mCacheVecLB.y, b.min.y);

                mCacheVecRT.x = Mathf.Max(mCacheVecRT.x, b.max.x);
                mCacheVecRT.y = Mathf.Max(mCacheVecRT.y, b.max.y);
            }

            mCacheVecLB.z = mCacheVecRT.z = 0;

            mCacheBounds.size = mCacheVecRT - mCacheVecLB;
            mCacheBounds.center = (mCacheVecRT + mCacheVecLB) / 2;
        }

        /// <summary>
        /// Looks up CameraController.instance again on each access until it is found, then keeps
        /// it.
        /// </summary>
        CameraController CameraHandler
        {
            get
            {
                if (mCacheCamController == null)
                {
                    mCacheCamController = CameraController.instance;
                }
                return mCacheCamController;
            }
        }

        Bounds mCacheBounds = new Bounds();

        CameraController mCacheCamController = null;

        /// <summary>
        /// Skips the first frame, when no previous centre is stored yet, and skips a zero-size
        /// bounds. The view box is the selection enlarged by 900 x 700. Each axis leans toward the
        /// last direction that moved more than 1 unit in a frame. Example: size (100,50) centred at
        /// (500,300), moved +3 in x and +0.5 in y, previous leans (1,1). The view becomes 1000 x
        /// 750, centred at (700,450).
        /// </summary>
        void CameraFollow()
        {
            if (!CameraHandler)
            {
                return;
            }
            if (mCachePosition.Equals(Vector3.zero) || mCacheBounds.size.Equals(Vector3.zero))
            {
                return;
            }

            var move = mCacheBounds.center - mCachePosition;

            Bounds b = mCacheBounds;

            mViewSize.x = b.size.x + mViewWidth;
            mViewSize.y = b.size.y + mViewHeight;
            b.size = mViewSize;

            // 左右偏移
            if (move.x > mViewOffsetOne)
            {
                mViewOffset.x = mViewOffsetOne;
            }
            else if (move.x < -mViewOffsetOne)
            {
                mViewOffset.x = -mViewOffsetOne;
            }
            mViewCenter.x = b.center.x + mViewOffset.x * b.size.x * mViewOffsetFactor;

            // 上下偏移
            if (move.y > mViewOffsetOne)
            {
                mViewOffset.y = mViewOffsetOne;
            }
            else if (move.y < -mViewOffsetOne)
            {
                mViewOffset.y = -mViewOffsetOne;
            }
            mViewCenter.y = b.center.y + mViewOffset.y * b.size.y * mViewOffsetFactor;

            b.center = mViewCenter;

            CameraHandler.FollowX(b, mCacheBounds.center - mCachePosition);
        }


        Vector3 mViewSize = Vector3.zero;
        Vector3 mViewCenter = Vector3.zero;
        /// <summary>
        /// Both axes start leaning positive, so before any clear movement the view is shifted up
        /// and right.
        /// </summary>
        Vector3 mViewOffset = new Vector3(mViewOffsetOne, mViewOffsetOne, 0);
        Vector3 mCachePosition = Vector3.zero;
        /// <summary>
        /// Current selection, shared by commands, analytics and camera follow; Add and Clear keep
        /// each unit's selected state in step with it.
        /// </summary>
        private readonly List<BaseUnit> mUnits = new List<BaseUnit>();
        #endregion
    }
}
