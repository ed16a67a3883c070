/*
 * Models a team leader and the soldiers it leads. TeamMemberInfo holds the starting and remaining
 * count for one unit type. TeamLeader keeps three stores of soldiers: the members list used in
 * battle, the trained counts in m_curAssignedUnits, and the queue m_creatingUnits, which is filled
 * by SetByServerData. GetCurCreatingUnitData moves finished queue items into the trained counts.
 * UpdateMember rebuilds members from those counts. During battle, RecordInitUnits and
 * ReinforceUnits subscribe to unit events so that deaths and ownership changes lower the members'
 * current counts. ApplyMemberLost then writes those losses back into the trained counts. Level,
 * experience and population limits come from the static level tables for the leader's id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    //leader所包含的兵
    [Serializable]
    public class TeamMemberInfo
    {

        /// <summary>
        /// Starting count is kept apart from currentNumber so that initNumber - currentNumber gives
        /// the number lost in battle.
        /// </summary>
        public UnitIDEnum unitID;
        public int currentNumber;
        public int initNumber = 1;

        /// <summary>
        /// Cached result of Cost; -1 means it has not been computed yet.
        /// </summary>
        private int mDebris = -1;

        /// <summary>
        /// Both counts start equal, so a new entry has lost nothing.
        /// </summary>
        public TeamMemberInfo(UnitIDEnum unitID, int initNumber)
        {
            this.unitID = unitID;
            this.initNumber = initNumber;
            this.currentNumber = initNumber;
        }

        public TeamMemberInfo()
            : this(UnitIDEnum.None, 1)
        {
        }

        [ZenneRex.EasyJson.EasyJsonExclude]
        public int initPopulation
        {
            get
            {
                // Population of one unit of this type times the starting count, e.g. 2 per unit ×
                // 5 units = 10.
                return UnitManager.GetUnitPopulation(unitID) * initNumber;
            }
        }

        [ZenneRex.EasyJson.EasyJsonExclude]
        public int currentPopulation
        {
            get
            {
                return UnitManager.GetUnitPopulation(unitID) * currentNumber;
            }
        }

        [ZenneRex.EasyJson.EasyJsonExclude]
        public int Cost
        {
            get
            {
                // Computed once, on the first read, from initNumber and the unit's Debris value.
                // Later changes to initNumber or unitID do not change the returned value.
                if (mDebris < 0)
                {
                    UnitData data = UnitData.Get(unitID);
                    mDebris = initNumber * data.Debris;
                }
                return mDebris;
            }
        }
    }


    
    [Serializable]
    public class TeamLeader
    {
        /// <summary>
        /// Chooses where Population comes from: true uses the stored m_population, false uses the
        /// level table. It can only be set through the constructor.
        /// </summary>
        public readonly bool m_freeData;

        public List<TeamMemberInfo> members;    //包含的兵

        public TeamLeaderID teamLeaderID;

        public string icon;

        [HideInInspector]
        public string name;
        [HideInInspector]
        public string description;
        [HideInInspector]
        public int exp;
        [HideInInspector]
        public Color color;
        [HideInInspector]
        public bool isDefend;

        [ZenneRex.EasyJson.EasyJsonInclude]
        private int m_level;

        /// <summary>
        /// Read by Population only when m_freeData is true. The constructor sets it to 12.
        /// </summary>
        public int m_population;

        [ZenneRex.EasyJson.EasyJsonExclude]
        public int Level
        {
            get { return m_level; }
            set { m_level = value; }
        }

        [ZenneRex.EasyJson.EasyJsonExclude]
        public int MaxLevel
        {
            get
            {
                int maxLevel = 1;
                // Returns 1 when the level table has no entry for this id. With that value,
                // SetLevel and ManualLevelUp can never raise the level above 1.
                var data = TeamLeaderLevelData.Get(teamLeaderID);
                if (data != null)
                {
                    maxLevel = data.MaxLevel;
                }
                return maxLevel;
            }
        }

        [ZenneRex.EasyJson.EasyJsonExclude]
        public int Population
        {
            get
            {
                // Fallback of 12 is used when a non-free leader has no level info for its current
                // level, for example level 0.
                var pops = 12;
                if (m_freeData)
                {
                    pops = m_population;
                }
                else
                {
                    LeaderLevelInfo levelInfo = LeaderStaticData.GetLeaderLevelInfo(teamLeaderID, m_level);
                    if (levelInfo != null)
                    {
                        pops = levelInfo.m_population;
                    }
                }
                
                return pops;
            }
        }

        //当前队伍是否已经解锁了
        [ZenneRex.EasyJson.EasyJsonExclude]
        public bool IsActived
        {
            get
            {
                return m_level > 0;
            }
        }

        /// <summary>
        /// Activating an already unlocked leader keeps its level and experience. Deactivating
        /// always resets both to 0, which locks it again.
        /// </summary>
        public void SetActive(bool active)
        {
            if (active)
            {
                //未解锁才解锁
                if (Level <= 0)
                {
                    m_level = 1;
                    exp = 0;
                }
            }
            else
            {
                exp = 0;
                m_level = 0;
            }
        }

        public bool IsExpFull()
        {
            bool result = false;
            int level = Level;
            int maxLevel = MaxLevel;
            // Experience is never "full" for a locked leader or one already at MaxLevel, so
            // ManualLevelUp does nothing in those cases.
            if (0 < level && level < maxLevel)
            {
                LeaderLevelInfo levelInfo = LeaderStaticData.GetLeaderLevelInfo(teamLeaderID, level);
                int needExp = levelInfo.m_needExp;
                if (exp >= needExp)
                {
                    result = true;
                }
            }
            return result;
        }

        public int GetFullExp()
        {
            LeaderLevelInfo levelInfo = LeaderStaticData.GetLeaderLevelInfo(teamLeaderID, Level);
            // With no level info, the full value is int.MaxValue, so a caller's comparison against
            // it never counts as full.
            return levelInfo == null ? int.MaxValue : levelInfo.m_needExp;
        }

        /// <summary>
        /// 手动升级 等级加1
        /// </summary>
        public void ManualLevelUp()
        {
            // Upgrading needs enough experience, which IsExpFull checks. The clamp also keeps the
            // new level between 1 and MaxLevel.
            if (IsExpFull())
            {
                //等级+1，经验清零
                m_level = Mathf.Clamp(Level + 1, 1, MaxLevel);
                exp = 0;
            }
        }

        public void AddExp(int addExp)
        {
            UniLog.LogWarning("Leader: " + teamLeaderID + " AddExp: " + addExp + " expBefore: " + exp);
            // A negative experience value blocks any gain.
            if (exp >= 0)
            {
                int level = Level;
                LeaderLevelInfo levelInfo = LeaderStaticData.GetLeaderLevelInfo(teamLeaderID, level);
                int needExp = levelInfo.m_needExp;
                // The new value is kept between the current experience and this level's need.
                // Negative amounts cannot lower it, and any surplus is dropped: exp 80, need 100,
                // add 50 gives 100, not 130. A level-up must come separately through
                // ManualLevelUp.
                exp = Mathf.Clamp(exp + addExp, exp, needExp);
            }
        }

        /// <summary>
        /// Clamped to at least 1, so this call cannot lock a leader; use SetActive(false) for that.
        /// Experience is reset on every call.
        /// </summary>
        public void SetLevel(int level)
        {
            m_level = Mathf.Clamp(level, 1, MaxLevel);
            exp = 0;
        }

        [ZenneRex.EasyJson.EasyJsonExclude]
        private static readonly Color[] Colors = new Color[]
        {
            new Color(1f, 1f, 1f, 1f),
            new Color(0f/255f, 255f/255f, 210f/255f),
            new Color(0f/255f, 186f/255f, 255f/255f),
            new Color(217f/255f, 211f/255f, 147f/255f)
        };

        [ZenneRex.EasyJson.EasyJsonExclude]
        public Color SelectedColor
        {
            get
            {
                // The colour is picked by the integer value of teamLeaderID.
                return Colors[(int)teamLeaderID];
            }
        }

        public TeamLeader()
            : this(TeamLeaderID.Undefine, false)
        {
            m_freeData = false;
        }

        /// <summary>
        /// Creates every collection here, so the other methods can rely on them being non-null. A
        /// new leader always starts locked, at level 0 with no experience. The name and description
        /// are looked up only for a defined id, while icon is always the id's text.
        /// </summary>
        public TeamLeader(TeamLeaderID id, bool freeData = false)
        {
            members = new List<TeamMemberInfo>();
            icon = string.Empty;
            name = string.Empty;
            description = string.Empty;
            color = Color.white;
            m_population = 12;
            teamUnitsInBattle = new List<Unit>();
            m_curAssignedUnits = new Dictionary<UnitIDEnum, int>();
            m_defaultAssignedUnits = new Dictionary<UnitIDEnum, int>();
            m_creatingUnits = new List<CreatingUnitInfo>();
            m_freeData = freeData;
            teamLeaderID = id;
            if (teamLeaderID != TeamLeaderID.Undefine)
            {
                name = UtilLocalization.GetDisplayName(teamLeaderID);
                description = UtilLocalization.GetDisplayDesc(teamLeaderID);
            }
            icon = id.ToString();
            exp = 0;
            m_level = 0;
            members = new List<TeamMemberInfo>();
        }

        /// <summary>
        /// Replaces id, experience, level and all three soldier stores with the server's values.
        /// Units that appear more than once in the trained or default lists have their counts added
        /// together. Queued units keep the server's order, which matters because
        /// GetCurCreatingUnitData only takes finished items from the front. The members list is
        /// left untouched until UpdateMember is called.
        /// </summary>
        public void SetByServerData(valriren.GameServer.Models.TeamLeader serverLeader)
        {
            teamLeaderID = (TeamLeaderID)serverLeader.id;
            if (teamLeaderID != TeamLeaderID.Undefine)
            {
                name = UtilLocalization.GetDisplayName(teamLeaderID);
                description = UtilLocalization.GetDisplayDesc(teamLeaderID);
            }
            icon = teamLeaderID.ToString();
            exp = serverLeader.exp;
            m_level = serverLeader.level;
            //已经训练的兵
            m_curAssignedUnits.Clear();
            if (serverLeader.trainedUnits != null)
            {
                for (var i = 0; i < serverLeader.trainedUnits.Count; i++)
                {
                    var serverUnit = serverLeader.trainedUnits[i];
                    if (m_curAssignedUnits.ContainsKey((UnitIDEnum)serverUnit.id))
                    {
                        m_curAssignedUnits[(UnitIDEnum)serverUnit.id] += serverUnit.count;
                    }
                    else
                    {
                        m_curAssignedUnits.Add((UnitIDEnum)serverUnit.id, serverUnit.count);
                    }
                }
            }
            //正在生产的兵
            m_creatingUnits.Clear();
            if (serverLeader.queuedUnits != null)
            {
                for (var i = 0; i < serverLeader.queuedUnits.Count; i++)
                {
                    var serverUnit = serverLeader.queuedUnits[i];
                    var createUnitInfo = new valriren.CreatingUnitInfo()
                    {
                        m_unitID = (UnitIDEnum)serverUnit.id,
                        m_endTime = Mathf.FloorToInt(ServerTimeMgr.GetServerTime(serverUnit.trainingFinishAt))
                    };
                    m_creatingUnits.Add(createUnitInfo);
                }
            }
            //默认的兵
            m_defaultAssignedUnits.Clear();
            if (serverLeader.defaultUnits != null)
            {
                for (var i = 0; i < serverLeader.defaultUnits.Count; i++)
                {
                    var serverUnit = serverLeader.defaultUnits[i];
                    if (m_defaultAssignedUnits.ContainsKey((UnitIDEnum)serverUnit.id))
                    {
                        m_defaultAssignedUnits[(UnitIDEnum)serverUnit.id] += serverUnit.count;
                    }
                    else
                    {
                        m_defaultAssignedUnits.Add((UnitIDEnum)serverUnit.id, serverUnit.count);
                    }
                }
            }
        }

        public void SaveToJson(ZenneRex.EasyJson.EasyJsonWriter writer)
        {
            // A null writer writes nothing and raises no error.
            if (writer == null)
            {
                return;
            }
            // Writes only id, name, icon, experience, colour and members. Level, description and
            // the soldier dictionaries are not part of this JSON.
            writer.WriteObjectStart();
            writer.WriteName("teamLeaderID");
            writer.WriteValue(teamLeaderID);
            writer.WriteName("name");
            writer.WriteValue(name);
            writer.WriteName("icon");
            writer.WriteValue(icon);
            writer.WriteName("exp");
            writer.WriteValue(exp);

            writer.WriteName("color");
            writer.WriteObjectStart();
            writer.WriteName("r");
            writer.WriteValue(color.r);
            writer.WriteName("g");
            writer.WriteValue(color.g);
            writer.WriteName("b");
            writer.WriteValue(color.b);
            writer.WriteName("a");
            writer.WriteValue(color.a);
            writer.WriteObjectEnd();

            writer.WriteName("members");
            writer.WriteArrayStart();

            // Each member is written as its own object with unit id, starting count and current
            // count.
            int memberCount = members.Count;
            for (int j = 0; j < memberCount; j++)
            {
                TeamMemberInfo member = members[j];
                writer.WriteObjectStart();
                writer.WriteName("unitID");
                writer.WriteValue(member.unitID);
                writer.WriteName("initNumber");
                writer.WriteValue(member.initNumber);
                writer.WriteName("currentNumber");
                writer.WriteValue(member.currentNumber);
                writer.WriteObjectEnd();
            }
            writer.WriteArrayEnd();

            writer.WriteObjectEnd();
        }

        /// <summary>
        /// Excluded from neither EasyJson nor SaveToJson's manual list; only its auto-property
        /// storage exists here.
        /// </summary>
        public int TrainedCount { get; set; }

        [ZenneRex.EasyJson.EasyJsonExclude]
        public int TimesOfReinforcement { get;set; }

        [ZenneRex.EasyJson.EasyJsonExclude]
        public int Cost
        {
            get
            {
                int cost = 0;
                // Cost is based on the total starting count of all members, but it is priced with
                // the first member's unit data only.
                int initCount = InitNumber;
                if (initCount > 0)
                {
                    UnitIDEnum unitID = members[0].unitID;
                    UnitData unitConfig = UtilConfig.GetUnitData(unitID);
                    if (unitConfig != null)
                    {
                        int initDebris = unitConfig.InitialValue;
                        float increment = unitConfig.Increment;
                        // Base price per soldier plus a per-reinforcement increment. For example,
                        // 3 soldiers, InitialValue 10, Increment 2.5 and 2 reinforcements give
                        // 3×10 + 3×2.5×2 = 45, rounded up.
                        cost = Mathf.CeilToInt(initCount * initDebris + initCount * increment * TimesOfReinforcement); ;
                        cost = Mathf.Max(0, cost);
                    }
                }
                return cost;
            }
        }

        /// <summary>
        /// 当前队伍色兵
        /// </summary>
        [ZenneRex.EasyJson.EasyJsonExclude]
        public Dictionary<int, int> CurUnits
        {
            get
            {
                // Builds a new dictionary on every read, keyed by the integer unit id. Members
                // that share a unit id have their current counts added together.
                Dictionary<int, int> units = new Dictionary<int, int>();
                foreach (TeamMemberInfo info in members)
                {
                    int key = (int)info.unitID;
                    if (units.ContainsKey(key))
                    {
                        units[key] += info.currentNumber;
                    }
                    else
                    {
                        units[key] = info.currentNumber;
                    }
                }
                return units;
            }
        }

        [ZenneRex.EasyJson.EasyJsonExclude]
        public int InitNumber
        {
            get
            {
                // Sum of starting counts over all members; 0 when there are none.
                int initNum = 0;
                for (int j = 0, count = members.Count; j < count; j++)
                {
                    initNum += members[j].initNumber;
                }
                return initNum;
            }
        }

        [ZenneRex.EasyJson.EasyJsonExclude]
        public int CurrentNumber
        {
            get
            {
                int num = 0;
                foreach (TeamMemberInfo info in members)
                {
                    num += info.currentNumber;
                }
                return num;
            }
        }
        //需要回防的兵
        private List<Unit> teamUnitsInBattle;

        /// <summary>
        /// 当前已有兵种，兵数量
        /// </summary>
        public Dictionary<UnitIDEnum, int> m_curAssignedUnits;
        /// <summary>
        /// 默认分配兵数量
        /// </summary>
        public Dictionary<UnitIDEnum, int> m_defaultAssignedUnits;
        /// <summary>
        /// 当前正在生产的兵,先进先出
        /// </summary>
        public List<CreatingUnitInfo> m_creatingUnits;

        /// <summary>
        /// 队伍天赋技能
        /// </summary>
        [ZenneRex.EasyJson.EasyJsonExclude]
        public TeamLeaderSkillBase m_skill;

        /// <summary>
        /// 队伍天赋技能等级
        /// </summary>
        public int m_skillLevel = 1;

        [ZenneRex.EasyJson.EasyJsonExclude]
        public Dictionary<int, int> initUnits
        {
            get
            {
                // Same aggregation as CurUnits, but over starting counts instead of current
                // counts.
                Dictionary<int, int> units = new Dictionary<int, int>();
                foreach (TeamMemberInfo info in members)
                {
                    int key = (int)info.unitID;
                    if (units.ContainsKey(key))
                    {
                        units[key] += info.initNumber;
                    }
                    else
                    {
                        units[key] = info.initNumber;
                    }
                }
                return units;
            }
        }

        /// <summary>
        /// Handlers from an earlier battle are removed before the list is cleared. Without this,
        /// old units would still be able to lower member counts. A null or empty team leaves
        /// nothing tracked.
        /// </summary>
        public void RecordInitUnits(Team team)
        {
            if (teamUnitsInBattle.Count > 0)
            {
                int count = teamUnitsInBattle.Count;
                for (int i = 0; i < count; i++)
                {
                    Unit unit = teamUnitsInBattle[i];
                    if (unit != null)
                    {
                        unit.UnitEventCallback -= OnTeamUnitEvent;
                    }
                }
            }
            teamUnitsInBattle.Clear();
            if (team == null || team.TeamUnits == null || team.TeamUnits.Count == 0)
            {
                return;
            }
            //添加到队伍中兵种列表并注册监听事件
            teamUnitsInBattle.AddRange(team.TeamUnits);

            int unitCount = teamUnitsInBattle.Count;
            for (int i = 0; i < unitCount; i++)
            {
                Unit unit = teamUnitsInBattle[i];
                if (unit != null)
                {
                    unit.UnitEventCallback += OnTeamUnitEvent;
                }
            }
        }

        //兵种增援
        public void ReinforceUnits(List<Unit> units)
        {
            if (units == null || units.Count == 0)
            {
                return;
            }
            for (int i = 0; i < units.Count; i++)
            {
                Unit unit = units[i];
                if (unit == null)
                {
                    continue;
                }
                // Reinforcements are tracked like the starting units, but only currentNumber goes
                // up. initNumber stays the same, so the reinforcement does not count as a lost
                // soldier for GetLostMembers.
                unit.UnitEventCallback += OnTeamUnitEvent;
                teamUnitsInBattle.Add(unit);

                TeamMemberInfo memberInfo = GetMemberInfo(unit.unitID);
                if (memberInfo != null)
                {
                    memberInfo.currentNumber++;
                }
            }
        }

        /// <summary>
        /// Handles death and change of owner in the same way: the unit leaves the team. Each unit
        /// can lower its member's count only once, because it is removed from teamUnitsInBattle
        /// first. The count is clamped between 0 and initNumber.
        /// </summary>
        void OnTeamUnitEvent(UnitEventInfo info)
        {
            if (info.sender != null)
            {
                if (info.unitEvent == UnitEvent.UnitDead || info.unitEvent == UnitEvent.PlayerOwnerChange)     //玩家死亡/玩家占领 事件
                {
                    Unit unit = info.sender as Unit;
                    if (unit && teamUnitsInBattle.Contains(unit))
                    {
                        teamUnitsInBattle.Remove(unit);
                        TeamMemberInfo memberInfo = GetMemberInfo(unit.unitID);
                        if (memberInfo != null)
                        {
                            memberInfo.currentNumber = Mathf.Clamp(memberInfo.currentNumber - 1, 0, memberInfo.initNumber);
                        }
                    }
                    // Unsubscribes for both event types, even when the unit was no longer tracked,
                    // so this handler does not run again for the same sender.
                    info.sender.UnitEventCallback -= OnTeamUnitEvent;
                }
            }
        }

        public int GetUnitCount(UnitIDEnum id)
        {
            // Returns the starting count of the first member with this id, or 0 when the id is
            // absent.
            TeamMemberInfo unitInfo = GetMemberInfo(id);
            if (unitInfo != null)
            {
                return unitInfo.initNumber;
            }
            return 0;
        }

        /// <summary>
        /// Linear search that returns the first member with the id, or null.
        /// </summary>
        public TeamMemberInfo GetMemberInfo(UnitIDEnum id)
        {
            int length = members.Count;
            for (int j = 0; j < length; j++)
            {
                TeamMemberInfo info = members[j];
                if (info.unitID == id)
                {
                    return info;
                }
            }
            return null;
        }

        public bool ContainUnit(UnitIDEnum id)
        {
            for (int j = 0, length = members.Count; j < length; j++)
            {
                if (members[j].unitID == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the first member with the id, or -1 when there is none.
        /// </summary>
        public int ContainAndGetUnit(UnitIDEnum id)
        {
            for (int j = 0, length = members.Count; j < length; j++)
            {
                if (members[j].unitID == id)
                {
                    return j;
                }
            }
            return -1;
        }

        /// <summary>
        /// Removes only the first member with this id.
        /// </summary>
        public void RemoveUnit(UnitIDEnum id)
        {
            TeamMemberInfo containedMemberInfo = null;
            for (int j = 0, length = members.Count; j < length; j++)
            {
                TeamMemberInfo memberInfo = members[j];
                if (memberInfo.unitID == id)
                {
                    containedMemberInfo = memberInfo;
                    break;
                }
            }
            if (containedMemberInfo != null)
            {
                members.Remove(containedMemberInfo);
            }
        }

        public void AddUnit(UnitIDEnum id)
        {
            // Duplicates are ignored, so each unit type is added at most once through this method,
            // with a count of 1.
            if (ContainUnit(id))
            {
                return;
            }
            TeamMemberInfo memberInfo = new TeamMemberInfo(id, 1);
            members.Add(memberInfo);
        }

        /// <summary>
        /// Copies both counts from the given entry onto the first member with the same id, adding a
        /// new member if none exists. The given object itself is not stored.
        /// </summary>
        public void CloneUnit(TeamMemberInfo unit)
        {
            int idx = ContainAndGetUnit(unit.unitID);
            TeamMemberInfo info = null;
            if (idx >= 0)
            {
                info = members[idx];
            }
            else
            {
                info = new TeamMemberInfo(unit.unitID, unit.initNumber);
                members.Add(info);
            }
            info.initNumber = unit.initNumber;
            info.currentNumber = unit.currentNumber;
        }

        public bool IsPlayerRealLeader()
        {
            // True only when this exact instance is in the game's leader data list, not merely a
            // leader with the same id.
            return GameMgr.Data != null && GameMgr.Data.leaderData != null && GameMgr.Data.leaderData.Contains(this);
        }

        /// <summary>
        /// 获取当前总共的兵数量，包含正在生成中的兵
        /// </summary>
        /// <returns></returns>
        public Dictionary<UnitIDEnum, int> GetCurrentAssignedUnits()
        {
            // Returns a new dictionary with the entries of m_curAssignedUnits, so callers can
            // change it without affecting this leader.
            Dictionary<UnitIDEnum, int> assignedUnits = new Dictionary<UnitIDEnum, int>();
            foreach (UnitIDEnum unitID in m_curAssignedUnits.Keys)
            {
                assignedUnits.Add(unitID, m_curAssignedUnits[unitID]);
            }
            return assignedUnits;
        }

        /// <summary>
        /// 检查当前正在生产的兵种是否生产结束
        /// </summary>
        public bool GetCurCreatingUnitData()
        {
            bool changed = false;
            //获取当前正在生产的的兵数据
            int curTime = (int)ServerTimeMgr.GetServerTime();
            // Takes finished units from the front of the queue and stops at the first unfinished
            // one. This assumes the queue is ordered by end time. For example, at time 100 with
            // end times 90, 95 and 120, two units are moved and the result is true.
            while (m_creatingUnits.Count > 0)
            {
                CreatingUnitInfo creatingUnitInfo = m_creatingUnits[0];
                if (curTime >= creatingUnitInfo.m_endTime)
                {
                    //检查该兵是否已经完成
                    if (m_curAssignedUnits.ContainsKey(creatingUnitInfo.m_unitID))
                    {
                        m_curAssignedUnits[creatingUnitInfo.m_unitID] += 1;
                    }
                    else
                    {
                        m_curAssignedUnits.Add(creatingUnitInfo.m_unitID, 1);
                    }
                    m_creatingUnits.RemoveAt(0);
                    changed = true;
                }
                else
                {
                    break;
                }
            }
            //清除默认的无用兵
            List<UnitIDEnum> lackedID = new List<UnitIDEnum>();
            foreach (UnitIDEnum unitID in m_curAssignedUnits.Keys)
            {
                if (m_curAssignedUnits[unitID] <= 0)
                {
                    lackedID.Add(unitID);
                }
            }
            for (int i = 0; i < lackedID.Count; i++)
            {
                m_curAssignedUnits.Remove(lackedID[i]);
            }
            lackedID.Clear();
            foreach (UnitIDEnum unitID in m_defaultAssignedUnits.Keys)
            {
                if (m_defaultAssignedUnits[unitID] <= 0)
                {
                    lackedID.Add(unitID);
                }
            }
            for (int i = 0; i < lackedID.Count; i++)
            {
                m_defaultAssignedUnits.Remove(lackedID[i]);
            }
            // True only if at least one queued unit finished during this call. Removing empty
            // entries does not change the result.
            return changed;
        }

        /// <summary>
        /// 根据当前带的兵更新兵的类型和数量
        /// </summary>
        public void UpdateMember()
        {
            //清除历史数据
            members.Clear();
            //更新兵的类型和数量
            foreach (KeyValuePair<UnitIDEnum, int> keyValue in m_curAssignedUnits)
            {
                // Each rebuilt member starts with initNumber equal to currentNumber, so the losses
                // recorded in the old members are gone after this call. ApplyMemberLost therefore
                // has to run first. Members follow the dictionary's order.
                TeamMemberInfo memberInfo = new TeamMemberInfo(keyValue.Key, keyValue.Value);
                members.Add(memberInfo);
            }
        }

        /// <summary>
        /// 兵损失之后，清除队伍中相应的兵
        /// </summary>
        public void ApplyMemberLost()
        {
            //更新兵的类型和数量
            foreach (TeamMemberInfo memberInfo in members)
            {
                UnitIDEnum unitID = memberInfo.unitID;
                // Soldiers lost in battle are the member's starting count minus its current count.
                int lostUnitNum = memberInfo.initNumber - memberInfo.currentNumber;
                // Ids that are not in the trained counts are skipped. The result is floored at 0;
                // for example, 10 trained with 4 lost gives 6.
                if (m_curAssignedUnits.ContainsKey(unitID))
                {
                    int num = m_curAssignedUnits[unitID] - lostUnitNum;
                    if (num < 0)
                    {
                        num = 0;
                    }
                    m_curAssignedUnits[unitID] = num;
                }
            }
        }

        public Dictionary<UnitIDEnum, int> GetLostMembers()
        {
            Dictionary<UnitIDEnum, int> lostMembers = new Dictionary<UnitIDEnum, int>();
            for (int i = 0; i < members.Count; i++)
            {
                UnitIDEnum unitID = members[i].unitID;
                int lostUnitNum = members[i].initNumber - members[i].currentNumber;
                // Only the first member for each id is counted, and only when its loss is
                // positive. Ids with no loss, or with a gain from reinforcement, are left out.
                if (lostMembers.ContainsKey(unitID) == false && lostUnitNum > 0)
                {
                    lostMembers.Add(unitID, lostUnitNum);
                }
            }
            return lostMembers;
        }

        public int GetCurrentPopulation()
        {
            int population = 0;
            foreach (UnitIDEnum unitID in m_curAssignedUnits.Keys)
            {
                UnitData unitData = UnitData.Get(unitID);
                if (unitData != null)
                {
                    // Negative counts count as 0. Unit types with no UnitData add nothing.
                    population += Mathf.Max(m_curAssignedUnits[unitID], 0) * unitData.Population;
                }
            }
            return population;
        }
        
        /// <summary>
        /// 根据stringID返回图集名字用于ui
        /// </summary>
        /// <returns></returns>
        [ZenneRex.EasyJson.EasyJsonExclude]
        public string UISpriteName
        {
            get
            {
                if (String.IsNullOrEmpty(icon))
                {
                    return string.Empty;
                }
                else
                {
                    // Both sprite-name properties return the same "tl_" + icon string; an empty or
                    // null icon gives an empty string.
                    return "tl_" + icon;
                }
            }
        }

        /// <summary>
        /// 根据stringID返回图集名字用于2DTk
        /// </summary>
        /// <returns></returns>
        [ZenneRex.EasyJson.EasyJsonExclude]
        public string Tk2dSpriteName
        {
            get
            {
                if (String.IsNullOrEmpty(icon))
                {
                    return string.Empty;
                }
                else
                {
                    return "tl_" + icon;
                }
            }
        }

        public UnitIDEnum[] GetUnitsArray()
        {
            // Expands each member into one entry per remaining soldier, so members {A:2, B:1} give
            // [A, A, B]. Members with a current count of 0 add nothing.
            List<UnitIDEnum> units = new List<UnitIDEnum>();
            for (int j = 0, count = members.Count; j < count; j++)
            {
                for (int num = 0, count2 = members[j].currentNumber; num < count2; num++)
                {
                    units.Add(members[j].unitID);
                }
            }
            return units.ToArray();
        }
        
        /// <summary>
        /// The skill object is created only on the first successful call. Later calls update only
        /// its percentage, even if the table's SkillID has changed since. A skill id outside the
        /// switch leaves m_skill null.
        /// </summary>
        public void GetCurSkillData()
        {
            //获取队伍数据
            TeamLeaderData leaderData = TeamLeaderData.Get(teamLeaderID);
            //获取队伍天赋技能数据
            SkillLevelData levelData = leaderData != null ? SkillLevelData.Get(leaderData.SkillID, m_skillLevel) : null;
            if (leaderData != null && levelData != null)
            {
                // The table value is a percentage, for example 15 becomes 0.15.
                float enhancePercent = levelData.Percent1 / 100.0f;
                if (m_skill == null)
                {
                    switch (leaderData.SkillID)
                    {
                        case SkillIDEnum.TeamLeaderSkill_Charge:
                            m_skill = new TeamLeaderEnhanceAttack(enhancePercent);
                            break;
                        case SkillIDEnum.TeamLeaderSkill_Tenacity:
                            m_skill = new TeamLeaderEnhanceFullHp(enhancePercent);
                            break;
                        case SkillIDEnum.TeamLeaderSkill_Durability:
                            m_skill = new TeamLeaderEnhanceBuffTime(enhancePercent);
                            break;
                        case SkillIDEnum.TeamLeaderSkill_Plunder:
                            m_skill = new TeamLeaderEnhanceResources(enhancePercent);
                            break;
                    }
                }
                else
                {
                    m_skill.m_enhancePercent = enhancePercent;
                }
            }
            else
            {
                // Reached when there is no leader data or no skill data for the current
                // m_skillLevel. m_skill is left as it was.
                UniLog.LogError("GetCurSkillData: " + teamLeaderID);
            }
        }
    }
}
