/*
 * Turns touches, drags, long presses and double taps on the local player's teams into team-manager
 * tactics and into team split and merge commands. Each gesture override, and each team-icon event,
 * checks UI_Mode.TeamLeaderMode when it runs and calls a TeamLeader or an OldPve variant. Both
 * variants share per-gesture state: mTouchdownTeam, m_hasDown, m_IgnorUp, m_IgnorSwipe,
 * mDragTeamInMap and mDragged. A touch down records the team under the finger. Drag start and drag
 * then draw a line or trail, and stop drag chooses between merge, split, attacking an enemy unit,
 * or a move order. In OldPve mode the drag path is sampled into section points; these sort swiped
 * units into left and right groups for a split and form a polygon for a merge.
 */
namespace valriren {
    using UnityEngine;

    using System.Collections.Generic;
    using valriren;
    using valriren.Guide;


    public class UI_TouchOnTeam : UI_TouchBase {
        /// <summary>
        /// Seconds passed to the hold-on timer that On_LongTapStart starts. When it runs out,
        /// HandleOnTeamHoldOn issues the hold-on tactic.
        /// </summary>
        private   const float mHoldOnTime = 1f;
        /// <summary>
        /// Minimum Distance2D between a drag position and the last section point before that
        /// position is recorded as a new section point.
        /// </summary>
        private   const float m_sectionLength = 50f;
        private   Player mPlayer;
        private   TeamManager mTM;
        /// <summary>
        /// Initialised to an empty lambda, so invoking it needs no null check.
        /// </summary>
        public   static System.Action<Vector3> OnTeamGetInBattle = (a)=>{};
        /// <summary>
        /// Team touched at the start of the gesture, or null if the gesture began on empty map. It
        /// is cleared at the end of both StopDrag variants and by a double tap that finds a team.
        /// </summary>
        private   Team mTouchdownTeam;
        /// <summary>
        /// IDs of teams collected by CacheTeam during an OldPve gesture, without duplicates. They
        /// are sent as the source teams of the split and merge commands.
        /// </summary>
        private   List<int> mSwipedTeamIDs = new List<int>();
        /// <summary>
        /// Set by a touch down and cleared by the matching touch up. While it is set, a further
        /// touch down returns early. Without it, a touch up returns false.
        /// </summary>
        private   bool m_hasDown;
        /// <summary>
        /// Set when the touch down hit a team, or when a drag started without one. The touch up
        /// then issues no map move order.
        /// </summary>
        private   bool m_IgnorUp;
        /// <summary>
        /// Set by a two-finger swipe start so that the following drag end is ignored. Every touch
        /// down clears it.
        /// </summary>
        private   bool m_IgnorSwipe;
        /// <summary>
        /// Units of cached teams that are not yet sorted into a side. Drag_OldPve moves sorted
        /// units into m_leftUnits or m_rightUnits. TeamBreak adds any units still here to the outer
        /// group.
        /// </summary>
        private   List<Unit> m_units = new List<Unit>();
        private   List<Unit> m_leftUnits = new List<Unit>();
        private   List<Unit> m_rightUnits = new List<Unit>();
        /// <summary>
        /// False when the gesture started from a team icon. In that case the map drag handlers do
        /// not forward the drag, because the icon events already drive it.
        /// </summary>
        private   bool mDragTeamInMap = true;
        /// <summary>
        /// Set by StartDrag_TeamLeader and cleared on reset and on TeamLeader touch down.
        /// TouchUp_OldPve only issues a tap move while it is false.
        /// </summary>
        private   bool mDragged = false;
        private   UI.UI_TeamHoldOn mHoldOnUI;
        /// <summary>
        /// Screen positions sampled along the current drag. In OldPve mode the first entry is the
        /// touch-down point.
        /// </summary>
        private   List<Vector3> m_sectionPoints = new List<Vector3>();

        /// <summary>
        /// Caches the player and its team manager, which CurrentUnit and every order helper use.
        /// The mode-change and team-icon events it subscribes to feed the same TouchDown,
        /// StartDrag, Drag, StopDrag and SelectOneTeam paths as map gestures.
        /// </summary>
        protected   override void Init() {
            base.Init();
            mPlayer = PlayerManager.localPlayer;
            mTM = mPlayer.teamManager;
            UI_Mode.OnUxModeChanged += HandleOnUxModeChanged;
            InitTeamInScene();
            UI.UI_TeamIcon.OnTeamIconPressed   += HandleOnTeamIconPressed;
            UI.UI_TeamIcon.OnTeamIconStartDrag += HandleOnTeamIconStartDrag;
            UI.UI_TeamIcon.OnTeamIconDrag      += HandleOnTeamIconDrag;
            UI.UI_TeamIcon.OnTeamIconStopDrag  += HandleOnTeamIconStopDrag;
            UI.UI_TeamIcon.OnTeamIconClick     += HandleOnTeamIconClick;
        }
        
        /// <summary>
        /// Removes exactly the handlers Init added. The events are static, so leaving them
        /// subscribed would keep this instance referenced.
        /// </summary>
        protected   override void Terminate() {
            UI_Mode.OnUxModeChanged -= HandleOnUxModeChanged;
            UI.UI_TeamIcon.OnTeamIconPressed   -= HandleOnTeamIconPressed;
            UI.UI_TeamIcon.OnTeamIconStartDrag -= HandleOnTeamIconStartDrag;
            UI.UI_TeamIcon.OnTeamIconDrag      -= HandleOnTeamIconDrag;
            UI.UI_TeamIcon.OnTeamIconStopDrag  -= HandleOnTeamIconStopDrag;
            UI.UI_TeamIcon.OnTeamIconClick     -= HandleOnTeamIconClick;
            base.Terminate();
        }

        public   void CheckSkyGround() {
        }

        public   void HandleOnSelectSky(bool bSky) {
        }

        /// <summary>
        /// An icon press acts as a touch down on that team.
        /// </summary>
        void HandleOnTeamIconPressed(Team t) {
            TouchDown(t);
        }

        void HandleOnTeamIconStartDrag() {
            StartDrag();
        }

        void HandleOnTeamIconDrag(Vector2 pos) {
            Drag(pos);
        }

        void HandleOnTeamIconStopDrag(Vector2 pos) {
            StopDrag(pos);
        }

        void HandleOnTeamIconClick(Team t) {
            SelectOneTeam(t);
        }

        /// <summary>
        /// ClearTouchEvents runs before either branch. Only entering the new mode shows the team
        /// objects and registers gestures again; leaving it hides the teams and registers nothing.
        /// </summary>
        void HandleOnUxModeChanged(bool bNew) {
            ClearTouchEvents();
            if (bNew) {
                ShowAllTeam(true);
                RegistNewTouchEvents();
            }
            else {
                ShowAllTeam(false);
            }
        }

        /// <summary>
        /// Entries with a missing Team or GameObject are skipped; Unity's bool conversion is false
        /// for destroyed objects.
        /// </summary>
        void ShowAllTeam(bool toShow) {
            foreach (var it in mPlayer.teamManager.AllTeams) {
                Team t = it.Value;
                if (t && t.gameObject) t.gameObject.SetActive(toShow);
            }
        }

        void RegistNewTouchEvents() {
            AddTouchEvents();
        }

        /// <summary>
        /// Does nothing when there is no delegate instance. Touch up and double tap are registered
        /// at Default priority; every other event uses Team priority.
        /// </summary>
        protected   override void AddTouchEvents() {
            var easyTouch = UI_EasyTouchDelegate.Instance;
            if (easyTouch) {
                easyTouch.addTarget(this, EasyTouch.EventName.On_SwipeStart, TouchPriority.Team);
                easyTouch.addTarget(this, EasyTouch.EventName.On_Swipe, TouchPriority.Team);
                easyTouch.addTarget(this, EasyTouch.EventName.On_SwipeEnd, TouchPriority.Team);
                easyTouch.addTarget(this, EasyTouch.EventName.On_TouchDown, TouchPriority.Team);
                easyTouch.addTarget(this, EasyTouch.EventName.On_TouchUp, TouchPriority.Default);
                easyTouch.addTarget(this, EasyTouch.EventName.On_SwipeStart2Fingers, TouchPriority.Team);
                easyTouch.addTarget(this, EasyTouch.EventName.On_DoubleTap, TouchPriority.Default);
                easyTouch.addTarget(this, EasyTouch.EventName.On_LongTapStart, TouchPriority.Team);
                easyTouch.addTarget(this, EasyTouch.EventName.On_LongTapEnd, TouchPriority.Team);
            }
        }

        public   override bool On_SwipeStart2Fingers(Gesture gesture) {
            if (UI_Mode.TeamLeaderMode) {
                return On_SwipeStart2Fingers_TeamLeader(gesture);
            }
            return On_SwipeStart2Fingers_OldPve(gesture);
        }

        protected   override bool OnDoubleTap(Gesture gesture) {
            if (UI_Mode.TeamLeaderMode) {
                return OnDoubleTap_TeamLeader(gesture);
            }
            return OnDoubleTap_OldPve(gesture);
        }

        /// <summary>
        /// Returns false, leaving the event unhandled, when no team was touched. Otherwise it
        /// cancels the timer that On_LongTapStart started.
        /// </summary>
        public   override bool On_LongTapEnd(Gesture gesture) {
            if (mTouchdownTeam == null) {
                return false;
            }
            if (mHoldOnUI) {
                mHoldOnUI.CancelTimer();
            }
            return true;
        }

        /// <summary>
        /// A long press on a touched team creates a hold-on indicator on that team's UI and starts
        /// the mHoldOnTime timer. The timer's callback issues the hold-on tactic.
        /// </summary>
        public   override bool On_LongTapStart(Gesture gesture) {
            if (mTouchdownTeam == null) {
                return false;
            }
            mHoldOnUI = UI.UI_TeamHoldOn.Create(mTouchdownTeam.UI);
            if (mHoldOnUI) {
                mHoldOnUI.StartTimer(mHoldOnTime, HandleOnTeamHoldOn);
            }
            return true;
        }

        /// <summary>
        /// Drops the indicator reference after firing, so a later long-tap end does not call
        /// CancelTimer on it.
        /// </summary>
        void HandleOnTeamHoldOn() {
            HoldOn();
            mHoldOnUI = null;
        }

        protected   override bool OnDragStart(Gesture gesture) {
            if (UI_Mode.TeamLeaderMode) {
                return OnDragStart_TeamLeader(gesture);
            }
            return OnDragStart_OldPve(gesture);
        }

        protected   override bool OnDrag(Gesture gesture) {
            if (UI_Mode.TeamLeaderMode) {
                return OnDrag_TeamLeader(gesture);
            }
            return OnDrag_OldPve(gesture);
        }

        protected   override bool OnDragEnd(Gesture gesture) {
            if (UI_Mode.TeamLeaderMode) {
                return OnDragEnd_TeamLeader(gesture);
            }
            return OnDragEnd_OldPve(gesture);
        }

        protected   override bool OnTouchDown(Gesture gesture) {
            if (UI_Mode.TeamLeaderMode) {
                return TouchDown_TeamLeader(gesture);
            }
            return TouchDown_OldPve(gesture);
        }

        protected   override bool OnTouchUp(Gesture gesture) {
            if (UI_Mode.TeamLeaderMode) {
                return TouchUp_TeamLeader(gesture);
            }
            return TouchUp_OldPve(gesture);
        }

        /// <summary>
        /// Clears the drag flags, the line and the trail, and turns off IsDragFromMe on the touched
        /// team's UI. mTouchdownTeam itself is left unchanged.
        /// </summary>
        protected   override void HandleOnResetTouch() {
            mDragged = false;
            m_hasDown = false;
            ClearLine();
            ClearTrail();
            if (mTouchdownTeam != null && mTouchdownTeam.UI != null) {
                mTouchdownTeam.UI.IsDragFromMe = false;
            }
        }

        public   void Reset() {
            HandleOnResetTouch();
        }

        /// <summary>
        /// StartDrag, Drag and StopDrag are shared by the map drag handlers and the team-icon
        /// events, and each checks the mode on every call.
        /// </summary>
        public   void StartDrag() {
            if (UI_Mode.TeamLeaderMode) {
                StartDrag_TeamLeader();
            }
            else {
                StartDrag_OldPve();
            }
        }

        public   void Drag(Vector2 touchPos) {
            if (UI_Mode.TeamLeaderMode) {
                Drag_TeamLeader(touchPos);
            }
            else {
                Drag_OldPve(touchPos);
            }
        }

        public   void StopDrag(Vector2 touchPos) {
            if (UI_Mode.TeamLeaderMode) {
                StopDrag_TeamLeader(touchPos);
            }
            else {
                StopDrag_OldPve(touchPos);
            }
        }

        /// <summary>
        /// Icon-driven touch down. Unlike a map touch down, it sets mDragTeamInMap to false so the
        /// map drag callbacks ignore this gesture. It sets m_IgnorUp so the release issues no move.
        /// It does not reset section points or swiped IDs.
        /// </summary>
        public   void TouchDown(Team t) {
            mDragTeamInMap = false;
            m_hasDown = true;
            m_IgnorSwipe = false;
            mTouchdownTeam = t;
            m_IgnorUp = true;
            SelectOneTeam(t);
        }

        /// <summary>
        /// Forwards with bChecked false. Only TouchDown_TeamLeader passes true.
        /// </summary>
        public   void SelectOneTeam(Team t) {
            SelectOneTeam(t, false);
        }

        void DragTeams(bool isDragging) {
            if (mPlayer.teamManager) {
                mPlayer.teamManager.DragTeams(isDragging);
            }
        }

        void SelectTeamNear(Team t) {
            if (mPlayer.teamManager) {
                mPlayer.teamManager.SelectTeamsNear(t);
            }
        }

        void SelectOneTeam(Team t, bool bChecked) {
            if (mPlayer && mPlayer.teamManager) {
                mPlayer.teamManager.SelectOneTeam(t, bChecked);
            }
        }

        /// <summary>
        /// Both order helpers convert the screen position to a map position with
        /// Util2D.touchPositionOnMapX before issuing the tactic. They do nothing if the player or
        /// team manager is missing.
        /// </summary>
        void MoveAttack(Vector2 pos) {
            if (mPlayer && mPlayer.teamManager) {
                mPlayer.teamManager.TacticsMoveAttack(Util2D.touchPositionOnMapX(pos));
            }
        }

        void ForceMove(Vector2 pos) {
            if (mPlayer && mPlayer.teamManager) {
                mPlayer.teamManager.TacticsForceMove(Util2D.touchPositionOnMapX(pos));
            }
        }

        void HoldOn() {
            if (mPlayer && mPlayer.teamManager) {
                mPlayer.teamManager.TacticsHoldOn();
            }
        }

        /// <summary>
        /// Stored on the team manager. A TeamLeader drag sets it to the enemy unit under the
        /// finger, and stop drag reads it to decide whether to attack that unit.
        /// </summary>
        BaseUnit CurrentUnit {
            get {
                return mTM.CurrentUnit;
            }
            set {
                mTM.CurrentUnit = value;
            }
        }

        /// <summary>
        /// Builds one split command with inner as one group and outter as the other. Every non-null
        /// unit still in m_units is added to outter unless it is already in either group. Example:
        /// A and B are in inner, C is in outter, and D was never sorted; the command gets inner
        /// [A,B] and outter [C,D]. Afterwards m_units is cleared but mSwipedTeamIDs is kept.
        /// </summary>
        void TeamBreak(List<Unit> inner, List<Unit> outter) {
            // right is picked to new team
            for (int i = 0; i < m_units.Count; ++i) {
                Unit u = m_units[i];
                if (u == null) continue;
                if (outter.Contains(u) || inner.Contains(u)) continue;

                outter.Add(u);
            }
            // new team
            PvpEngine.CollectCommand(new CommandTeamSplit(mPlayer.id, CommandUtil.ToArray(mSwipedTeamIDs), CommandUtil.UnitsToIDs(inner), CommandUtil.UnitsToIDs(outter)));
            // old team
            m_units.Clear();
        }

        /// <summary>
        /// Needs at least two section points, which it treats as a polygon. It caches every team
        /// whose UI reports being inside that polygon, sends a split command with the collected IDs
        /// and units and no second group, then clears the IDs. CacheTeam skips IDs already
        /// recorded, so after TeamBreak only newly enclosed teams add units.
        /// </summary>
        void TeamMerge() {
            if (m_sectionPoints.Count < 2) {
                return;
            }
            Vector3[] points = m_sectionPoints.ToArray();
            foreach(KeyValuePair<int, Team> it in mPlayer.teamManager.AllTeams) {
                Team t = it.Value;
                if (t == null || t.UI == null) continue;
                if (!t.UI.InPolygon(points)) {
                    continue;
                }
                CacheTeam(t);
            }
            PvpEngine.CollectCommand(new CommandTeamSplit(mPlayer.id, CommandUtil.ToArray(mSwipedTeamIDs), CommandUtil.UnitsToIDs(m_units), null));
            mSwipedTeamIDs.Clear();
        }

        /// <summary>
        /// Sends a merge of the swiped team IDs into team t, together with the map position of the
        /// drop point.
        /// </summary>
        void TeamMerge(Team t, Vector2 touchPos) {
            PvpEngine.CollectCommand(new CommandTeamMerge(mPlayer.id, t.id, CommandUtil.ToArray(mSwipedTeamIDs), Util2D.touchPositionOnMapX(touchPos)));
        }

        /// <summary>
        /// DrawLine on the team manager is used when dragging from a team. DrawTrail on UI_Draw is
        /// used when dragging over empty map.
        /// </summary>
        void DrawLine(Vector2 touchPos) {
            if (mPlayer && mPlayer.teamManager) {
                mPlayer.teamManager.DrawLine(touchPos);
            }
        }

        void ClearLine() {
            if (mPlayer && mPlayer.teamManager) {
                mPlayer.teamManager.ClearLine();
            }
        }

        void DrawTrail(Vector2 touchPos) {
            if (UI_Draw.Instance) {
                UI_Draw.Instance.DrawTrail(touchPos);
            }
        }

        void ClearTrail() {
            if (UI_Draw.Instance) {
                UI_Draw.Instance.ClearTrail();
            }
        }

        /// <summary>
        /// Ignores null teams and IDs already recorded. Otherwise it records the ID once and
        /// appends each of the team's units not already in m_units, so a team crossed several times
        /// contributes its units only once.
        /// </summary>
        void CacheTeam(Team t) {
            if (t == null) return;
            if (mSwipedTeamIDs.Contains(t.id)) {
                return;
            }
            mSwipedTeamIDs.Add(t.id);
            foreach (Unit u in t.TeamUnits) {
                if (u == null || m_units.Contains(u)) {
                    continue;
                }
                m_units.Add(u);
            }
        }

        /// <summary>
        /// Empties the swiped IDs and all three unit lists. m_sectionPoints is left as it is.
        /// </summary>
        void Clear() {
            mSwipedTeamIDs.Clear();
            m_units.Clear();
            m_leftUnits.Clear();
            m_rightUnits.Clear();
        }

        /// <summary>
        /// Only fills mPlayer when it is still null.
        /// </summary>
        void InitTeamInScene() {
            if (mPlayer == null) {
                mPlayer = PlayerManager.localPlayer;
            }
        }

        /// <summary>
        /// With mustOnUnit false, a team whose head UI is hit takes priority, and the unit test is
        /// the fallback. With true, only units are tested. Teams whose UI has CanTouchTactics false
        /// are skipped. The first match in AllTeams enumeration order wins, and null means nothing
        /// was hit.
        /// </summary>
        Team GetTeam(Vector2 touchPos, bool mustOnUnit = true) {
            if (mPlayer == null) {
                return null;
            }
            var teams = mPlayer.teamManager.AllTeams;
            if (!mustOnUnit) {
                foreach (var it in teams) {
                    Team t = it.Value;
                    if (t == null || t.UI == null || !t.UI.CanTouchTactics) {
                        continue;
                    }
                    if (t.UI.CheckTouchOnHead(touchPos)) {
                        return t;
                    }
                }
            }
            foreach (var it in teams) {
                Team t = it.Value;
                if (t == null || t.UI == null || !t.UI.CanTouchTactics) {
                    continue;
                }
                if (t.UI.CheckTouchOnUnit(touchPos)) {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first team whose UI reports crossing the segment pb to pe. Unlike the touch
        /// lookup, it does not check CanTouchTactics.
        /// </summary>
        Team GetTeam(Vector3 pb, Vector3 pe) {
            var teams = mPlayer.teamManager.AllTeams;
            foreach (var it in teams) {
                Team t = it.Value;
                if (t == null || t.UI == null) {
                    continue;
                }
                if (t.UI.IsCross(pb, pe)) {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// The sign of cross(last segment, first segment).z decides which side is the inner group.
        /// Example: first segment (50,0,0) and last segment (0,50,0) give 0*0 - 50*50 = -2500, so
        /// the left units become inner. A stroke curving the other way gives a positive value, and
        /// the right units become inner. With fewer than two points, the left units are inner.
        /// </summary>
        void TeamBreak() {
            if (m_sectionPoints.Count >= 2) {
                Vector3 lastSection = m_sectionPoints[m_sectionPoints.Count - 1] - m_sectionPoints[m_sectionPoints.Count - 2];
                Vector3 firstSection = m_sectionPoints[1] - m_sectionPoints[0];
                if (Vector3.Cross(lastSection, firstSection).z > 0) {
                    TeamBreak(m_rightUnits, m_leftUnits);
                }
                else {
                    TeamBreak(m_leftUnits, m_rightUnits);
                }
            }
            else {
                TeamBreak(m_leftUnits, m_rightUnits);
            }
        }

        public   void CreateOneTeamInScene() {
            Clear();
            InitTeamInScene();
        }

        /// <summary>
        /// True when cross(p, v).z is negative, which is p.x*v.y - p.y*v.x. Example: p = (0,1,0)
        /// and v = (1,0,0) give -1, so the result is true.
        /// </summary>
        bool IsLeftSide(Vector3 p, Vector3 v) {
            return Vector3.Cross(p, v).z < 0f;
        }

        /// <summary>
        /// Returns the unit direction v1 to v2 crossed with (0,0,-1), a perpendicular in the screen
        /// plane. Example: v1 = (0,0,0) and v2 = (10,0,0) give direction (1,0,0), and the result is
        /// (0,1,0).
        /// </summary>
        Vector3 VerticalVector(Vector3 v1, Vector3 v2) {
            return Vector3.Cross((v2 - v1).normalized, new Vector3(0,0,-1));
        }

        /// <summary>
        /// False while no point has been recorded, so a drag needs the touch-down point as its
        /// seed. Example: with the last point at (100,100), a drag at (140,130) is exactly 50 away
        /// and adds no point; (141,130) is about 50.8 away and starts a new section.
        /// </summary>
        bool IsNewSection(Vector3 v) {
            bool newSection = m_sectionPoints.Count > 0 && Util2D.Distance2D(v, m_sectionPoints[m_sectionPoints.Count - 1]) > m_sectionLength;
            return newSection;
        }

        /// <summary>
        /// Issues the merge tactic on the touched team and then forgets it. Returns true once a
        /// touch down was seen, even if no team was touched.
        /// </summary>
        bool OnDoubleTap_OldPve(Gesture gesture) {
            if (!m_hasDown) {
                return false;
            }
            if (mTouchdownTeam != null) {
                if (mPlayer && mPlayer.teamManager) {
                    mPlayer.teamManager.TacticsMerge(mTouchdownTeam);
                }
                mTouchdownTeam = null;
            }
            return true;
        }

        /// <summary>
        /// Cancels the swipe in progress. It sets the ignore flag so OnDragEnd_OldPve does nothing,
        /// and discards the collected IDs, the path, the line and the trail. It returns false so
        /// the event is not consumed.
        /// </summary>
        bool On_SwipeStart2Fingers_OldPve(Gesture gesture) {
            m_IgnorSwipe = true;
            mSwipedTeamIDs.Clear();
            m_sectionPoints.Clear();
            ClearLine();
            ClearTrail();
            return false;
        }

        /// <summary>
        /// Stop drag runs only for gestures that began on the map and were not cancelled by a
        /// two-finger swipe.
        /// </summary>
        bool OnDragEnd_OldPve(Gesture gesture) {
            if (m_IgnorSwipe) {
                return false;
            }
            if (mDragTeamInMap) {
                StopDrag(gesture.position);
            }
            return true;
        }

        /// <summary>
        /// Empties the unit lists but keeps mSwipedTeamIDs, so a team cached at touch down is not
        /// cached again during this drag. A drag with no touched team sets m_IgnorUp, which leaves
        /// the outcome to StopDrag rather than the touch up.
        /// </summary>
        void StartDrag_OldPve() {
            m_units.Clear();
            m_leftUnits.Clear();
            m_rightUnits.Clear();
            if (mTouchdownTeam != null && mTouchdownTeam.UI != null) {
                mTouchdownTeam.UI.IsDragFromMe = true;
            }
            else {
                m_IgnorUp = true;
            }
        }

        bool OnDrag_OldPve(Gesture gesture) {
            if (mDragTeamInMap) {
                Drag(gesture.position);
            }
            return true;
        }

        bool OnDragStart_OldPve(Gesture gesture) {
            if (mDragTeamInMap) {
                StartDrag();
            }
            return true;
        }

        /// <summary>
        /// m_hasDown is cleared before the ignore check, so even an ignored release ends the
        /// gesture. A move order is issued only for a release that was not ignored, did not drag
        /// and had no touched team; it is a ForceMove when TapForceMove is set, otherwise a
        /// MoveAttack.
        /// </summary>
        bool TouchUp_OldPve(Gesture gesture) {
            if (!m_hasDown) {
                return false;
            }
            m_hasDown = false;
            if (m_IgnorUp) {
                return false;
            }
            if (!mDragged && mTouchdownTeam == null ) {
                if (UI_Mode.TapForceMove) {
                    ForceMove(gesture.position);
                }
                else {
                    MoveAttack(gesture.position);
                }
            }
            OnResetTouch();
            return true;
        }

        /// <summary>
        /// A repeated touch down while m_hasDown is set returns true without resetting anything.
        /// Otherwise it resets the per-gesture state and seeds the path with the touch point. If a
        /// unit of a team is under the finger, that team is selected and cached and the method
        /// returns true. Otherwise it returns false so lower-priority handlers still see the touch.
        /// </summary>
        bool TouchDown_OldPve(Gesture gesture) {
            if (m_hasDown) {
                return true;
            }
            m_hasDown = true;
            m_IgnorUp = false;
            mTouchdownTeam = null;
            m_IgnorSwipe = false;
            mDragTeamInMap = true;
            mSwipedTeamIDs.Clear();
            m_sectionPoints.Clear();
            m_sectionPoints.Add(gesture.position);
            Team t = GetTeam(gesture.position);
            if (t != null) {
                m_IgnorUp = true;
                mTouchdownTeam = t;
                if (mTouchdownTeam) {
                    SelectOneTeam(mTouchdownTeam);
                }
                CacheTeam(t);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each sorted unit is looked up by its BoxCollider centre through Camera.main. Every
        /// cached unit therefore needs a BoxCollider, and a main camera must exist.
        /// </summary>
        void Drag_OldPve(Vector2 touchPos) {
            if (IsNewSection(touchPos)) {
                m_sectionPoints.Add(touchPos);
                if (m_sectionPoints.Count >= 2) {
                    Vector3 pe = m_sectionPoints[m_sectionPoints.Count - 1];
                    Vector3 pb = m_sectionPoints[m_sectionPoints.Count - 2];
                    Team t = GetTeam(pb, pe);
                    CacheTeam(t);
                    // A unit only becomes a candidate once the finger has passed it. For a
                    // rightward segment, vertical is (0,1,0) and cross(c, vertical).z equals c.x,
                    // so only units with c.x < 0 relative to pe (behind the new point) are picked.
                    Vector3 vertical = VerticalVector(pb, pe);
                    List<Unit> currentLeft = new List<Unit>();

                    foreach (Unit u in m_units) {
                        BoxCollider bc = u.GetComponent<BoxCollider>();
                        Vector3 c = Camera.main.WorldToScreenPoint(bc.bounds.center) - pe;
                        c.z = 0;
                        if (IsLeftSide(c, vertical) && !currentLeft.Contains(u)) {
                            currentLeft.Add(u);
                        }
                    }

                    // Candidates are then sorted against the segment from pb. For h = (50,0,0),
                    // cross(c,h).z = -50*c.y, so a unit with positive y relative to pb goes to
                    // m_leftUnits and the others go to m_rightUnits. Each unit then leaves
                    // m_units, so it is sorted only once.
                    var h = pe - pb;
                    foreach (Unit u in currentLeft) {
                        BoxCollider bc = u.GetComponent<BoxCollider>();
                        Vector3 c = Camera.main.WorldToScreenPoint(bc.bounds.center) - pb;
                        c.z = 0;
                        if (IsLeftSide(c, h)) {
                            if (!m_leftUnits.Contains(u)) {
                                m_leftUnits.Add(u);
                            }
                            if (m_rightUnits.Contains(u)) {
                                m_rightUnits.Remove(u);
                            }
                        }
                        else {
                            if (!m_rightUnits.Contains(u)) {
                                m_rightUnits.Add(u);
                            }
                            if (m_leftUnits.Contains(u)) {
                                m_leftUnits.Remove(u);
                            }
                        }
                        m_units.Remove(u);
                    }
                }
            }
            // A drag from a team draws the order line. A drag over empty map picks a unit at the
            // finger through PickExactlyAndEasily and draws a trail. If that unit belongs to the
            // player and can move, MoveBy is called with the direction from the touch's map point
            // to the unit, z zeroed, scaled by 80.
            if (mTouchdownTeam != null) {
                DrawLine(touchPos);
            }
            else {
                Unit u = Util2D.PickExactlyAndEasily<Unit>(touchPos, SiegeConfig.MovingUnitLayerMask, 30f);
                if (u && u.canMove && u.Tag == SiegeConfig.tagOfPlayer) {
                    Vector3 o = u.unitTransform.position - Util2D.touchPositionOnMapX(touchPos);
                    o.Normalize();
                    o.z = 0f;
                    u.MoveBy(o * 80f, 500f);
                }
                DrawTrail(touchPos);
            }
        }

        /// <summary>
        /// Dropping on a different team than the one touched merges the swiped teams into the drop
        /// team. Starting and ending on empty map splits when any team was swiped, then runs the
        /// polygon merge. When exactly one of the two is null, the drop attacks an enemy
        /// CurrentUnit or else moves: MoveAttack when TapForceMove is set, otherwise ForceMove.
        /// Starting and ending on the same team issues no order.
        /// </summary>
        void StopDrag_OldPve(Vector2 touchPos) {
            Team t = GetTeam(touchPos);
            Team t1 = mTouchdownTeam;
            if (t != null && t1 != null && t != t1) {
                TeamMerge(t, touchPos);
            }
            else if (mTouchdownTeam == null && t == null) {
                if (mSwipedTeamIDs.Count > 0) {
                    TeamBreak();
                }
                TeamMerge();
            }
            else if (t1 != t) {
                BaseUnit u = CurrentUnit;
                if (u && mPlayer.IsEnemy(u.playerOwner)) {
                    u.OnTouchMe(touchPos, mPlayer);
                }
                else if (UI_Mode.TapForceMove) {
                    MoveAttack(touchPos);
                }
                else {
                    ForceMove(touchPos);
                }
            }
            // This cleanup runs after every branch. DragTeams(false) only runs when the drag
            // started from a team.
            m_sectionPoints.Clear();
            mSwipedTeamIDs.Clear();
            m_units.Clear();
            ClearLine();
            ClearTrail();
            if (mTouchdownTeam != null) {
                DragTeams(false);
            }
            mTouchdownTeam = null;
        }

        /// <summary>
        /// In TeamLeader mode a double tap selects the teams near the touched one instead of
        /// merging.
        /// </summary>
        bool OnDoubleTap_TeamLeader(Gesture gesture) {
            if (!m_hasDown) {
                return false;
            }
            if (mTouchdownTeam != null) {
                SelectTeamNear(mTouchdownTeam);
                mTouchdownTeam = null;
            }
            return true;
        }

        /// <summary>
        /// Only sets the ignore flag and clears the line; swipe data is not kept in this mode.
        /// </summary>
        bool On_SwipeStart2Fingers_TeamLeader(Gesture gesture) {
            m_IgnorSwipe = true;
            ClearLine();
            return false;
        }

        /// <summary>
        /// TeamLeader drag handlers return false, passing the event on, when no team was touched.
        /// </summary>
        bool OnDragEnd_TeamLeader(Gesture gesture) {
            if (mTouchdownTeam == null) {
                return false;
            }
            if (m_IgnorSwipe) {
                return false;
            }
            if (mDragTeamInMap) {
                StopDrag(gesture.position);
            }
            return true;
        }

        /// <summary>
        /// Marks the gesture as dragged and tells the team manager that its teams are being
        /// dragged.
        /// </summary>
        void StartDrag_TeamLeader() {
            mDragged = true;
            if (mTouchdownTeam != null) {
                DragTeams(true);
            }
            else {
                m_IgnorUp = true;
            }
        }

        bool OnDrag_TeamLeader(Gesture gesture) {
            if (mTouchdownTeam == null) {
                return false;
            }
            if (mDragTeamInMap) {
                Drag(gesture.position);
            }
            return true;
        }

        bool OnDragStart_TeamLeader(Gesture gesture) {
            if (mTouchdownTeam == null) {
                return false;
            }
            if (mDragTeamInMap) {
                StartDrag();
            }
            return true;
        }

        /// <summary>
        /// If the touch down hit a team, the release reselects that team with bChecked false and
        /// returns false. Otherwise the release position becomes a ForceMove when TapForceMove is
        /// set, or a MoveAttack when it is not.
        /// </summary>
        bool TouchUp_TeamLeader(Gesture gesture) {
            if (!m_hasDown) {
                return false;
            }
            m_hasDown = false;
            if (m_IgnorUp) {
                if (mTouchdownTeam) {
                    SelectOneTeam(mTouchdownTeam);
                }
                return false;
            }
            if (UI_Mode.TapForceMove) {
                ForceMove(gesture.position);
            }
            else {
                MoveAttack(gesture.position);
            }
            OnResetTouch();
            return true;
        }

        /// <summary>
        /// Runs the TeamLeader touch-down logic at a given position without setting m_hasDown.
        /// Returns the team that was hit, or null.
        /// </summary>
        public   Team TouchToSelectTeam(Vector2 touchPos) {
            TouchDown_TeamLeader(touchPos);
            return mTouchdownTeam;
        }

        //for attack
        public void TouchToMoveAttack(Vector2 touchPos) {
            MoveAttack(touchPos);
        }

        /// <summary>
        /// Only this gesture path sets m_hasDown. A second touch down during a gesture returns true
        /// without re-picking a team.
        /// </summary>
        bool TouchDown_TeamLeader(Gesture gesture) {
            if (m_hasDown) {
                return true;
            }
            m_hasDown = true;
            return TouchDown_TeamLeader(gesture.position);
        }

        /// <summary>
        /// Passing false to GetTeam lets a hit on a team's head win over a hit on a unit. The team
        /// found is selected with bChecked true.
        /// </summary>
        bool TouchDown_TeamLeader(Vector2 touchPos) {
            m_IgnorUp = false;
            mTouchdownTeam = null;
            m_IgnorSwipe = false;
            mDragTeamInMap = true;
            mDragged = false;
            Team t = GetTeam(touchPos, false);
            if (t != null) {
                m_IgnorUp = true;
                mTouchdownTeam = t;
                SelectOneTeam(mTouchdownTeam, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// While dragging from a team, each call replaces CurrentUnit with the touchable enemy unit
        /// under the finger, or null. The pick at the last drag position therefore decides what
        /// StopDrag_TeamLeader does.
        /// </summary>
        void Drag_TeamLeader(Vector2 touchPos) {
            if (mTouchdownTeam != null) {
                DrawLine(touchPos);
                BaseUnit u = Util2D.PickExactlyAndEasily<BaseUnit>(touchPos, SiegeConfig.UnitLayerMask, 30f);
                if (u && u.canTouch && mPlayer.IsEnemy(u.playerOwner)) {
                    CurrentUnit = u;
                }
                else {
                    CurrentUnit = null;
                }
            }
        }

        /// <summary>
        /// Dropping on an enemy CurrentUnit calls its OnTouchMe. Otherwise the drop moves:
        /// MoveAttack when TapForceMove is set, ForceMove when not. The guide alert is shown only
        /// until isForceMoveOver is set, and this method sets it right after showing the alert.
        /// </summary>
        void StopDrag_TeamLeader(Vector2 touchPos) {
            BaseUnit u = CurrentUnit;
            if (u && mPlayer.IsEnemy(u.playerOwner)) {
                u.OnTouchMe(touchPos, mPlayer);
            }
            else if (UI_Mode.TapForceMove) {
                MoveAttack(touchPos);
            }
            else {
                ForceMove(touchPos);
            }
            ClearLine();
            if (mTouchdownTeam != null) {
                DragTeams(false);
            }
            mTouchdownTeam = null;

            if (GuideController.Instance.isForceMoveOver) {
                return;
            }
            UI_GuideAlert.Show(GuideIDEnum.ForceMove,false);
            GuideController.Instance.isForceMoveOver = true;
        }
    }
}
