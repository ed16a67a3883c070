/*
 * Runs the level map. Each UI_EarthPoint is a node holding a LevelConfig, and each UI_EarthWay is
 * a row of sprites leading from its own point to a target point. In Awake every way registers its
 * point as a prerequisite of its target; in Start each point picks a state from saved progress and
 * paints itself and its ways using UI_EarthLevelTool's sprite table. A passed point animates its
 * ways sprite by sprite, then saves itself with one star and activates the target. Selecting a
 * point builds the EarthDetails list for its area.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using tk2dRuntime.TileMap;

namespace valriren
{
    public static class UI_EarthLevelTool
    {
        public static void Play(GameObject o, PointState state)
        {
            // Looks the state up in m_names, so a state with no entry throws; a null clip name, as
            // for done, leaves the animator as it is.
            tk2dSpriteAnimator animator = o.GetComponent<tk2dSpriteAnimator>();
            string name = m_names[state].clipName;
            if (name != null)
            {
                animator.Play(name);
            }
        }

        public static void SetPointUI(GameObject o, PointState state)
        {
            SetUI(o, m_names[state].pointName);
        }

        public static void SetPlaneUI(GameObject o, PointState state)
        {
            SetUI(o, m_names[state].planeName);
        }

        /// <summary>
        /// Stops and rewinds any running clip first, so a playing animation does not keep changing
        /// the sprite set next.
        /// </summary>
        private static void SetUI(GameObject o, string spriteName)
        {
            tk2dSpriteAnimator animator = o.GetComponent<tk2dSpriteAnimator>();
            animator.StopAndResetFrame();

            tk2dSprite sprite = o.GetComponent<tk2dSprite>();
            sprite.SetSprite(spriteName);
        }

        /// <summary>
        /// Maps each state to a point sprite, a sprite for way segments, and an optional clip that
        /// Play starts when the point is selected.
        /// </summary>
        private static Dictionary<PointState, PointInfo> m_names;

        /// <summary>
        /// Only done, current and inacive have entries; done and inacive share the same plane
        /// sprite, and done has no clip.
        /// </summary>
        static UI_EarthLevelTool()
        {
            m_names = new Dictionary<PointState, PointInfo>()
            {
                { PointState.done, new PointInfo()
                    {
                        pointName = "UIEffect_Earth_WayPoints_3_00",
                        planeName = "UIEffect_Earth_WayPoints_4_00",
                        clipName = null
                    }},
                { PointState.current, new PointInfo()
                    {
                        pointName = "UIEffect_Earth_WayPoints_1_00",
                        planeName = "UIEffect_Earth_WayPoints_2_00",
                        clipName = "Earth_WayPoints_1"
                    }},
                { PointState.inacive, new PointInfo()
                    {
                        pointName = "UIEffect_Earth_WayPoints_5_00",
                        planeName = "UIEffect_Earth_WayPoints_4_00",
                        clipName = "Earth_WayPoints_5"
                    }}
            };
        }
    }

    public class PointInfo
    {
        public string pointName { set; get; }
        public string planeName { set; get; }
        public string clipName { set; get; }
    }

    public class UI_EarthPoint : UI_BasePoint
    {
        /// <summary>
        /// Raised with the point's level on every accepted selection; it starts as an empty lambda
        /// so it never needs a null check.
        /// </summary>
        public static Action<LevelConfigWrap> OnSelectLevelCallback = (a) => { };
        public LevelConfigWrap mLevel;
        private UI_EarthWay[] mWays;
        private List<UI_EarthPoint> mPreLevels;
        private GameObject mPointGO;
        private GameObject mEarthDetailsView;

        private PointState mStatus;

        /// <summary>
        /// Current and Done set this and Inactive clears it; it is false until InitState runs.
        /// </summary>
        private bool CanBeSelected { set; get; }

        void Awake()
        {
            mLevel = new LevelConfigWrap();
            mLevel.lvc = GetComponent<LevelConfig>();
            mWays = GetComponentsInChildren<UI_EarthWay>();

            // The child named PointG carries the animator and sprite that SetPointUI and Play
            // drive.
            BoxCollider boxs = UtilExtern.GetComponentInChildrenByName<BoxCollider>(gameObject, "PointG", false);
            if (boxs)
            {
                mPointGO = boxs.gameObject;
            }
        }
        void Start()
        {
            // Runs in Start rather than Awake, so every UI_EarthWay Awake has already called
            // AddPre and IsActive sees the full prerequisite list.
            InitState();
        }

        void OnDestroy()
        {
            if (mPreLevels != null)
                mPreLevels.Clear();
        }

        public override void OnSelected()
        {
            if (!CanBeSelected) return;


            // Saves this level as playing and starts its clip before the refresh check, so both
            // happen even when the list is not rebuilt.
            LevelManager.Instance.ProgressInfo.SavePlayingLevel(mLevel.lvc.LevelId, true);
            UI_EarthLevelTool.Play(mPointGO, mStatus);
            OnSelectLevelCallback(mLevel);

            // A pending refresh flag is used up here: it is reset and the details list is skipped
            // on this call.
            if (UI_LevelDetailAnimation.Instance.refresh)
            {
                UI_LevelDetailAnimation.Instance.refresh = false;
                return;
            }
            LevelConfig config = GetComponent<LevelConfig>();
            int levelID = int.Parse(config.LevelId);
            // The list is built once while the loaded view lives; after that object is destroyed,
            // Unity's null comparison becomes true and the list is built again.
            if (mEarthDetailsView == null)
            {
                //添加一条目录
                mEarthDetailsView = UIManager.LoadUI("Earth/EarthDetails");
                //添加主线关卡
                foreach (LevelInfo info in LevelManager.Instance.area_dic[levelID].main.Values)
                {
                    MapLevelData _data = MapLevelData.Get(info.id);
                    bool enable = true;
                    // Main levels are always listed; CheckLevelLimit returning true, or a previous
                    // main level the player does not have, only disables the row.
                    if (GameMgr.Data.userAsset.CheckLevelLimit(_data.Levelrequired))
                    {
                        enable = false;
                    }

                    // A PreviousLevel of 0 or less means there is no prerequisite.
                    if (_data.PreviousLevel > 0)
                    {
                        if (!GameMgr.Data.userLevels.MainContains(_data.PreviousLevel))
                        {
                            enable = false;
                        }
                    }
                    UI_EarthDetails.Instance.AddItem(_data.ID.ToString(), UtilLocalization.GetDisplayName(_data.ID.ToString()), " ", enable);
                }
                //添加支线 关卡
                foreach (LevelInfo info in LevelManager.Instance.area_dic[levelID].branch.Values)
                {
                    MapLevelData _data = MapLevelData.Get(info.id);
                    bool enable = true;
                    if (GameMgr.Data.userAsset.CheckLevelLimit(_data.Levelrequired))
                    {
                        enable = false;
                    }

                    if (_data.PreviousLevel > 0)
                    {
                        if (!GameMgr.Data.userLevels.MainContains(_data.PreviousLevel))
                        {
                            enable = false;
                        }
                    }
                    // Unlike main levels, a branch level that fails either check is left out
                    // instead of being shown disabled.
                    if (!enable) continue;
                    UI_EarthDetails.Instance.AddItem(_data.ID.ToString(), UtilLocalization.GetDisplayName(_data.ID.ToString()), " ", enable);
                }
                //添加资源关卡
                for (int i = 0, max = LevelManager.Instance.area_dic[levelID].small.Count; i < max; i++)
                {
                    MapLevelData _data = MapLevelData.Get(LevelManager.Instance.area_dic[levelID].small[i]);
                    // A resource level appears only when the player has a land record for it, and
                    // is enabled only when the level check passes and that land's invader type is
                    // 2.
                    if (!GameMgr.Data.userLevels.LandsContains(_data.ID))
                    {
                        continue;
                       
                    }
                    bool enable = true;
                    if (GameMgr.Data.userAsset.CheckLevelLimit(_data.Levelrequired))
                    {
                        enable = false;
                    }
                    if (GameMgr.Data.userLevels.GetLand(_data.ID) == null)
                    {
                        enable = false;
                    }
                    else
                    {
                        if (GameMgr.Data.userLevels.GetLand(_data.ID).invader.type != 2)
                        {
                            enable = false;
                        }
                    }
                    
                    UI_EarthDetails.Instance.AddItem(_data.ID.ToString(), UtilLocalization.GetDisplayName(_data.ID.ToString()), "              ", enable);
                }

                UI_EarthDetails.Instance.ResetPosition();
                

            }
        }

        public override void OnDeselected()
        {
            // Puts back the static sprite for the current state, which also stops the clip
            // OnSelected started.
            UI_EarthLevelTool.SetPointUI(mPointGO, mStatus);
        }

        /// <summary>
        /// Called by each UI_EarthWay that targets this point, passing that way's own point; the
        /// list is created on first use and keeps duplicates.
        /// </summary>
        public void AddPre(UI_EarthPoint p)
        {
            if (mPreLevels == null)
            {
                mPreLevels = new List<UI_EarthPoint>();
            }
            mPreLevels.Add(p);
        }

        /// <summary>
        /// Order matters, since done takes priority over passed and passed over active. Example: a
        /// point that is neither done nor passed, with both of its prerequisites done, is active,
        /// so a main level shows as current and any other as done, and both paint their ways
        /// inactive.
        /// </summary>
        private void InitState()
        {
            if (IsDone)
            {
                Done();
                SetWays(PointState.done);
                // Selects this point again if progress marks it as the playing level.
                CheckPlaying();
            }
            else if (IsPass)
            {
                Done();
                SetWays(PointState.inacive);
                // A passed point starts the way animation, which ends in HighlightEnd saving a
                // star and calling InitState again.
                Highlight();
            }
            else if (IsActive)
            {
                if (mLevel.lvc.IsMain)
                    Current();
                else
                    Done();
                SetWays(PointState.inacive);
                CheckPlaying();
            }
            else
            {
                Inactive();
                SetWays(PointState.inacive);
            }
        }

        /// <summary>
        /// True when there are no prerequisites; otherwise true only if every prerequisite reports
        /// done.
        /// </summary>
        private bool IsActive
        {
            get
            {
                if (mPreLevels == null || mPreLevels.Count <= 0)
                    return true;
                foreach (UI_EarthPoint p in mPreLevels)
                {
                    if (!p.IsDone)
                        return false;
                }
                return true;
            }
        }
        private bool IsPass
        {
            get { return LevelManager.Instance.ProgressInfo.IsLevelPass(mLevel.lvc); }
        }
        private bool IsDone
        {
            get { return LevelManager.Instance.ProgressInfo.IsLevelDone(mLevel.lvc); }
        }
        private bool IsPlaying
        {
            get { return LevelManager.Instance.ProgressInfo.IsLevelPlaying(mLevel.lvc); }
        }

        private void Highlight()
        {
            // With no ways there is nothing to animate, so the point finishes at once.
            if (mWays == null || mWays.Length < 1)
            {
                HighlightEnd();
            }
            foreach (UI_EarthWay w in mWays)
            {
                w.Highlight(this);
            }
        }

        public void HighlightEnd()
        {
            // Saves one star for this level, then works out the state again from progress.
            LevelManager.Instance.LevelSave(int.Parse(mLevel.lvc.LevelId), UserLevels.LevelStar.Star1, null);
            InitState();
        }

        /// <summary>
        /// Called on a way's target once its animation ends; if the target is now active and a main
        /// level, it is saved as playing and selected.
        /// </summary>
        public void HighlightActive()
        {
            InitState();
            if (IsActive && mLevel.lvc.IsMain)
            {
                LevelManager.Instance.ProgressInfo.SavePlayingLevel(mLevel.lvc.LevelId, true);
                CheckPlaying();
            }
        }

        private void CheckPlaying()
        {
            if (!IsPlaying) return;
            // Sets the selector's selectedPoint to this point before OnSelected runs.
            UI_SelectLevel.instance.selectedPoint = this;
            OnSelected();
        }

        private void Current()
        {
            SetState(PointState.current);
            CanBeSelected = true;
        }

        private void Done()
        {
            SetState(PointState.done);
            CanBeSelected = true;
        }

        private void Inactive()
        {
            SetState(PointState.inacive);
            CanBeSelected = false;
        }

        private void SetWays(PointState s)
        {
            foreach (UI_EarthWay w in mWays)
            {
                w.SetState(s);
            }
        }

        private void SetState(PointState state)
        {
            mStatus = state;
            UI_EarthLevelTool.SetPointUI(mPointGO, mStatus);
        }

        public void Load(int index)
        {

            // Fills a LevelConfig from one data row with these columns: 0 id, 1 level type, 2
            // chapter, 3 content, 4 award, 5 to 7 optional mission keys, 8 and 9 unit and skill
            // limits, 10 to 13 option and fixed unit and skill lists.
            string[] values = LevelConfigDataSource.Read(index);
            if (values == null || values.Length <= 0)
            {
                // The log shows index + 1, so row index 0 appears as Point[1].
                UniLog.LogError("Point[" + (index + 1) + "]:" + gameObject + " data row not Found in Csv! ");
                return;
            }

            LevelConfig levelCfg = NGUITools.AddMissingComponent<LevelConfig>(gameObject);
            if (levelCfg == null)
                return;

            levelCfg.m_levelType = UtilConvert.ToEnum<LevelType>(values[1]);
            levelCfg.LevelId = values[0];
            levelCfg.Chapter = values[2];
            levelCfg.contentTerm = values[3];
            levelCfg.awardTerm = values[4];
            // Blank mission columns are skipped, so the array holds 0 to 3 keys.
            List<string> missionList = new List<string>();
            string mission1 = values[5];
            if (!string.IsNullOrEmpty(mission1))
                missionList.Add(mission1);
            string mission2 = values[6];
            if (!string.IsNullOrEmpty(mission2))
                missionList.Add(mission2);
            string mission3 = values[7];
            if (!string.IsNullOrEmpty(mission3))
                missionList.Add(mission3);
            levelCfg.m_MissionNameKeys = missionList.ToArray();
            levelCfg.unitsMax = UtilConvert.ToInt(values[8]);
            levelCfg.skillsMax = UtilConvert.ToInt(values[9]);
            levelCfg.OptionUnits = ParseEnumArray<UnitIDEnum>(values[10]);
            levelCfg.FixedUnits = ParseEnumArray<UnitIDEnum>(values[11]);
            levelCfg.OptionSkills = ParseEnumArray<SkillIDEnum>(values[12]);
            levelCfg.FixedSkills = ParseEnumArray<SkillIDEnum>(values[13]);

            gameObject.name = levelCfg.LevelId;
        }

        /// <summary>
        /// Splits on EasyCsv.LIST_SEP and drops empty pieces, so a cell with two names and a
        /// trailing separator gives two values; an empty or null cell gives null, not an empty
        /// array.
        /// </summary>
        private T[] ParseEnumArray<T>(string s)
        {
            if (string.IsNullOrEmpty(s))
                return null;
            string[] array = s.Split(EasyCsv.LIST_SEP);
            List<T> list = new List<T>();
            foreach (string a in array)
            {
                if (!string.IsNullOrEmpty(a))
                {
                    list.Add(UtilConvert.ToEnum<T>(a));
                }
            }
            return list.ToArray();
        }
    }

    /// <summary>
    /// Both fields start null; UI_EarthPoint fills only lvc.
    /// </summary>
    public class LevelConfigWrap
    {
        public LevelConfig lvc;
        public string name;

        public LevelConfigWrap()
        {
            lvc = null;
            name = null;
        }
    }

    public class UI_EarthWay : MonoBehaviour
    {
        //source
        public UI_EarthPoint m_targetLevel;
        public UI_EarthPoint m_myLevel;

        //我的组件
        private tk2dSprite[] mSprites;
        private UI_EarthPoint mHighlightPoint;
        private int mIndex;
        private int mTotal;

        void Awake()
        {
            mSprites = GetComponentsInChildren<tk2dSprite>();

            // Registers in Awake so the target's prerequisite list is complete before any point's
            // Start; later SetLevel or SetTargetLevel calls do not register again.
            if (m_targetLevel)
                m_targetLevel.AddPre(m_myLevel);

        }

        void Start()
        {

        }

        public void SetLevel(UI_EarthPoint p)
        {
            m_myLevel = p;
        }

        public void SetTargetLevel(UI_EarthPoint p)
        {
            m_targetLevel = p;
        }

        public void SetState(PointState state)
        {
            foreach (tk2dSprite s in mSprites)
            {
                UI_EarthLevelTool.SetPlaneUI(s.gameObject, state);
            }
        }

        public void Highlight(UI_EarthPoint p)
        {
            mHighlightPoint = p;
            //merge set parameter, 必须在HightlightAnimtion前面
            mIndex = 0;
            mTotal = mSprites.Length;

            // With no sprites nothing is scheduled, so neither HighlightEnd nor the target's
            // HighlightActive runs from this way.
            if (mIndex < mTotal)
            {
                // Ticks every 0.1 s starting now: a way of 5 sprites paints one sprite per tick
                // and finishes on the sixth tick, about 0.5 s in.
                InvokeRepeating("HightlightAnimation", 0, 0.1f);
            }
        }

        private void HightlightAnimation()
        {
            if (mIndex < mTotal)
            {
                tk2dSprite sprite = mSprites[mIndex];
                UI_EarthLevelTool.SetPlaneUI(sprite.gameObject, PointState.done);
                mIndex++;
            }
            else
            {
                // Stops the repeat, then finishes the source point before activating the target,
                // so the target's InitState runs after the source's LevelSave.
                CancelInvoke("HightlightAnimation");
                mHighlightPoint.HighlightEnd();
                m_targetLevel.HighlightActive();
            }
        }
    }
}
