/*
 * Represents one side in a battle as a Unity component. On Awake it registers with PlayerManager,
 * finds its base building, instantiates its skill prefabs and builds a cost-ordered roster of team
 * leaders ready for deployment. Battle setup later calls one of the LoadPlayerConfig overloads,
 * which replaces skills and leaders and re-runs the same initialization, resetting energy as well.
 * At runtime it tracks energy, gold, population and loot, hands skill use to PlayerSkill
 * instances, and fetches its units and buildings from UnitManager by the GameObject tag, which
 * Awake sets to the player's tag name.
 */
using System;

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using valriren.GameServer.Models;
using valriren.UI;

namespace valriren
{
    public class Player : MonoBehaviour, ISkillUser
    {
        #region member variables
        //attributes
        [SerializeField]
        private Race m_race = Race.Unknown;

        //playertag
        [SerializeField]
        private PlayerTag m_playerTag = PlayerTag.Unknown;
        
        // Use this when Multiplayer
        public int netId = -1;
        
        //player base building
        [HideInInspector]
        public Building baseBuilding;

        /// <summary>
        /// Bonus population added and removed through AddMaxPopulation and RemoveMaxPopulation; it
        /// is kept apart from the serialized base so the inspector value itself is never changed by
        /// those calls.
        /// </summary>
        protected int m_maxPopulationPlus;
        [SerializeField]
        protected int m_maxPopulation = 10;

        /// <summary>
        /// InitSkills overwrites this with the configured initial energy, so the serialized value
        /// is replaced as soon as Awake runs.
        /// </summary>
        [SerializeField]
        protected int m_energy = 10;
        /// <summary>
        /// AddEnergy clamps into 0..maxEnergy; the direct assignment in InitSkills is not clamped.
        /// </summary>
        public int maxEnergy = 10000;   //原本是handle时加在血条上的表现, 改为handle时改变此值, 去掉能量上限的显示显示后, 此值就是数量级

        /// <summary>
        /// Raised by AddEnergy with the new, already clamped energy and the position passed in; it
        /// starts as an empty lambda so it can be invoked without a null check even with no
        /// subscribers.
        /// </summary>
        public Action<int, Vector3> OnEnergyChnaged = (int a, Vector3 b) => { };

        /// <summary>
        /// Kept as float so fractional amounts can be added and spent; IsUnitCanCreate is where it
        /// is compared with a cost.
        /// </summary>
        protected float m_gold;

       
        /// <summary>
        /// Sized one less than the number of ResourceType values; RecordResourceLoot and
        /// GetResourceLootStat index it by the enum's integer value and ignore values outside the
        /// array.
        /// </summary>
        protected float[] m_resourceLootStat = new float[Enum.GetValues(typeof(ResourceType)).Length - 1];
        protected int m_diamondLootStat = 0;

        /// <summary>
        /// NullSkill entries become null elements here, so when every prefab loads each skill sits
        /// at the same position as its id in avaliableSkills.
        /// </summary>
        protected List<PlayerSkill> m_playerSkills = new List<PlayerSkill>();
        /// <summary>
        /// Keyed by button index; created lazily in AddSkillButton, so it stays null until the
        /// first button registers.
        /// </summary>
        public SortedList<int, UI_SkillBtn> m_skillButtons;

        public List<SkillIDEnum> avaliableSkills = new List<SkillIDEnum>();

        //teamleaders config
        public List<TeamLeaderID> selectedTeamLeaders = new List<TeamLeaderID>(); //by selected order from high cost to low cost
        /// <summary>
        /// Configured leaders for this player, trimmed to selectedTeamLeaders by LoadPlayerConfig
        /// and sorted by descending cost in InitTeamLeader.
        /// </summary>
        protected List<TeamLeader> m_teamLeaders = new List<TeamLeader>();
        /// <summary>
        /// Runtime deployment state, rebuilt from m_teamLeaders in the same order, skipping leaders
        /// with no initial members and holding at most one entry per TeamLeaderID.
        /// </summary>
        private List<TeamLeaderInBattle> mTeamLeadersInBattle = new List<TeamLeaderInBattle>();

        //will reinit when level start
        protected List<Unit> m_playerUnits = new List<Unit>();
        protected List<Building> m_playerBuildings = new List<Building>();

        //Team
        private TeamManager mTM;
        /// <summary>
        /// Created and cleared together with the TeamManager reference; OnTouch hands incoming
        /// touches to it.
        /// </summary>
        protected UI_EasyTouchReceiver mTouch;
        #endregion

        #region member properties
        /// <summary>
        /// Numeric form of playerTag; PlayerManager.GetPlayer(int) and PlayerManager.OnTouch match
        /// against it.
        /// </summary>
        public int id
        {
            get{ return (int)playerTag;}
        }

        public string playerTagStr
        {
            get { return playerTag.ToString(); }
        }

        public Race race
        {
            get { return m_race; }
            set { m_race = value; }
        }

        /// <summary>
        /// Resolved lazily: while the serialized field is Unknown, the value is parsed from the
        /// GameObject tag and cached in the field, so later reads skip the parse.
        /// </summary>
        public PlayerTag playerTag
        {
            get
            {
                if(m_playerTag == PlayerTag.Unknown)
                {
                    m_playerTag = UtilConvert.ToEnum<PlayerTag>(tag);
                }
                return m_playerTag;
            }
        }

        /// <summary>
        /// False whenever no PlayerManager exists, since localPlayer then returns null.
        /// </summary>
        public bool isLocalPlayer
        {
            get
            {
                return this == PlayerManager.localPlayer;                
            }
        }
        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Order matters: the player registers with PlayerManager first, and the touch receiver
        /// must exist before Start calls OnStart on it. InitSkills and InitTeamLeader run here on
        /// the serialized lists and run again if LoadPlayerConfig is called. The tag is written
        /// last; when the field was Unknown, playerTagStr was parsed from this same tag, so the tag
        /// is rewritten with the parsed name.
        /// </summary>
        private void Awake()
        {
            PlayerManager.OnPlayerCreate(this);
            InitTeamManager();
            InitPlayerBuilding(playerTagStr);        
            InitSkills();
            InitTeamLeader();

            gameObject.tag = playerTagStr;
        }

        /// <summary>
        /// Drops the team manager and touch references and unregisters, so PlayerManager stops
        /// listing this player and clears it if it was the local player.
        /// </summary>
        private void OnDestroy()
        {
            TerminateTeamManager();
            PlayerManager.OnPlayerDestroy(this);
        }

        /// <summary>
        /// Null data skips the copy but still re-runs InitSkills, InitTeamLeader and InitUnits,
        /// which destroys the existing skill instances and resets energy to the configured initial
        /// value.
        /// </summary>
        public void LoadPlayerConfig(PlayerBattleData data)
        {
            if(data != null)
            {
                // The list reference is kept, not copied, so a later AddSkill(string) also appends
                // into data.skills.
                avaliableSkills = data.skills;

                selectedTeamLeaders = data.selectedLeaders;
                m_teamLeaders.Clear();
                m_teamLeaders.AddRange(data.leaders);
                
                // Walks backward so Remove does not shift items not yet visited; e.g. leaders [A,
                // B, C] with selection [A, C] leave [A, C].
                for (int i = m_teamLeaders.Count - 1; i >= 0; --i)
                {
                    TeamLeader teamleader = m_teamLeaders[i];
                    if (selectedTeamLeaders.Contains(teamleader.teamLeaderID) == false)
                    {
                        m_teamLeaders.Remove(teamleader);
                    }
                }
            }
            InitSkills();
            InitTeamLeader();
            InitUnits();
        }

        public void LoadPlayerConfig(ASyncPvPBattlePara para)
        {
            if(para != null)
            {
                LoadPlayerConfig(para.playerData);
            }
        }

        public void LoadPlayerConfig(MiniPveBattlePara para)
        {
            if (para != null)
            {
                LoadPlayerConfig(para.playerData);
            }
        }

        /// <summary>
        /// Unlike the other overloads, this one also runs TeamLeaderInit setup for the local
        /// player, and does so even when para is null.
        /// </summary>
        public void LoadPlayerConfig(PveBattlePara para)
        {
            if (para != null)
            {
                LoadPlayerConfig(para.playerData);
            }

            TeamLeaderInit tli = FindObjectOfType<TeamLeaderInit>();
            if (tli && isLocalPlayer)
                tli.InitPlayer(this);
        }

        /// <summary>
        /// Starts the touch receiver created in Awake; does nothing if it has already been cleared.
        /// </summary>
        private void Start()
        {
            StartTeam();
        }
        #endregion

        #region Handle on scene when start game

        /// <summary>
        /// PlayerSetting decides the relationship from the two tags; a null player is never an
        /// enemy, friend or neutral.
        /// </summary>
        public bool IsEnemy(Player p)
        {
            return p != null && PlayerSetting.IsEnemy(playerTag, p.playerTag);
        }

        public bool IsFriend(Player p)
        {
            return p != null && PlayerSetting.IsFriend(playerTag, p.playerTag);
        }

        public bool IsNeutral(Player p)
        {
            return p != null && PlayerSetting.IsNeutral(playerTag, p.playerTag);
        }

        /// <summary>
        /// Takes the first Building_Base or Building_HerseyCamp whose playerOwner is this player,
        /// in FindObjectsOfType order. If none matches, baseBuilding stays null and CreateUnit
        /// returns null.
        /// </summary>
        private void InitPlayerBuilding(string playerTag)
        {
            this.baseBuilding = null;
            Building[] allBuildings = FindObjectsOfType<Building>();

            foreach (var building in allBuildings)
            {
                if(!(building is Building_Base) && !(building is Building_HerseyCamp))
                {
                    continue;
                }
                if (building.playerOwner == this)
                {
                    this.baseBuilding = building;
                    break;
                }
            }
        }
        #endregion

        #region Population
        /// <summary>
        /// Recomputed on every read from the refreshed unit list; units without a battle component
        /// or already dead add nothing. For example, living units of population 2 and 3 plus a dead
        /// one of 4 give 5.
        /// </summary>
        public int currentPopulation
        {
            get
            {
                int sum = 0;
                foreach (var unit in playerUnits)
                {
                    if (unit.battle && !unit.battle.isDead)
                    {
                        sum += unit.population;
                    }
                }
                return sum;
            }
        }

        public int maxPopulation
        {
            get
            {
                return m_maxPopulation + m_maxPopulationPlus;
            }
        }

        /// <summary>
        /// Add and Remove are plain sums, so matching calls with the same amount cancel exactly;
        /// nothing clamps the bonus.
        /// </summary>
        public void AddMaxPopulation(int p)
        {
            m_maxPopulationPlus += p;
        }

        public void RemoveMaxPopulation(int p)
        {
            m_maxPopulationPlus -= p;
        }
        #endregion

        #region Energy
        public int GetMaxEnergy()
        {
            return maxEnergy;
        }
        public int GetEnergy()
        {
            return m_energy;
        }

        public void AddEnergy(int v)
        {
            AddEnergy(v, Vector3.zero);
        }

        /// <summary>
        /// A zero change returns before the event fires. Otherwise the sum is clamped into
        /// 0..maxEnergy: 9990 + 50 with the default max of 10000 stores 10000. Subscribers receive
        /// the stored value, not the requested change.
        /// </summary>
        public void AddEnergy(int v, Vector3 pos)
        {
            if (v == 0)
            {
                return;
            }
            m_energy = Mathf.Clamp(m_energy + v, 0, maxEnergy);
            OnEnergyChnaged(m_energy, pos);
        }
        #endregion

        #region Loot
        /// <summary>
        /// Indexed by the enum's integer value; an out-of-range type is silently dropped rather
        /// than throwing.
        /// </summary>
        public void RecordResourceLoot(ResourceType rt, float number)
        {
            int index = (int)rt;
            if(index < 0 || index >=m_resourceLootStat.Length)
            {
                return;
            }
            m_resourceLootStat[index] += number;
        }


        public int GetResourceLootStat(ResourceType rt)
        {
            return GetResourceLootStat((int)rt);
        }

        /// <summary>
        /// Truncates toward zero, so a recorded 2.9 reads as 2; out-of-range indices read as 0.
        /// </summary>
        public int GetResourceLootStat(int index)
        {
            if (index < 0 || index >= m_resourceLootStat.Length)
            {
                return 0;
            }
            return (int)m_resourceLootStat[index];
        }

        public int GetDiamondLootStat()
        {
            return m_diamondLootStat;
        }

        public float gold
        {
            get
            {
                return m_gold;
            }
        }

        public void AddGold(float var)
        {
            this.m_gold += var;
        }

        /// <summary>
        /// Subtracts without a floor, so the balance can go negative.
        /// </summary>
        public void CostGold(float var)
        {
            this.m_gold -= var;
        }

        /// <summary>
        /// Builds a fresh list of truncated values on each read, so callers may modify it without
        /// affecting the stored totals.
        /// </summary>
        public List<int> ResourceLootStat
        {
            get
            {
                if (m_resourceLootStat == null)
                {
                    return null;
                }
                List<int> arr = new List<int>();
                foreach (var item in m_resourceLootStat)
                {
                    float tmp = (float)item;
                    arr.Add((int)tmp);
                }
                return arr;
            }
        }
        #endregion

        #region Player Skill
        public BaseSkill currentSkill { get; set; }

        /// <summary>
        /// Destroys the GameObjects of the previous skill instances before clearing the list, so a
        /// reload does not leave old skills under the player. It also resets energy from the
        /// zeppelin configuration, which means every LoadPlayerConfig call restarts energy too.
        /// </summary>
        private void InitSkills()
        {
            foreach (var skill in m_playerSkills)
            {
                if (skill!=null)
                {
                    Destroy(skill.gameObject);
                }
            }
            m_playerSkills.Clear();
            m_energy = GameMgr.Data.zeppelinData.InitEnergy;

            if (avaliableSkills != null && avaliableSkills.Count > 0)
            {
                foreach (var skillId in avaliableSkills)
                {
                    // A null placeholder keeps the empty slot's index, so the skills after it keep
                    // their positions.
                    if (skillId == SkillIDEnum.NullSkill)
                    {
                        m_playerSkills.Add(null);
                        continue;
                    }
                    this.AddSkill(skillId);
                }
            }

        }

        /// <summary>
        /// Returns without adding anything if no PlayerSkill prefab is registered for the id or
        /// instantiation fails, so the skill list can end up shorter than avaliableSkills.
        /// </summary>
        public void AddSkill(SkillIDEnum id)
        {
            var prefab = PrefabsManager.GetPrefab(id) as PlayerSkill;

            if (prefab == null)
            {
                return;
            }

            var skillInstance = Instantiate(prefab) as PlayerSkill;

            if (skillInstance == null)
            {
                return;
            }

            // Reusing the prefab name drops the "(Clone)" suffix Unity appends. Copying the tag
            // gives the skill the same player tag as its owner.
            skillInstance.gameObject.name = prefab.gameObject.name;
            skillInstance.transform.parent = this.transform;
            skillInstance.tag = this.tag;
            skillInstance.gameObject.SetActive(true);

            this.m_playerSkills.Add(skillInstance);
        }

        /// <summary>
        /// Adds a skill at runtime from a name such as "Skill_X". The prefix is stripped and the
        /// rest parsed into SkillIDEnum; ids at or below NullSkill or already present are rejected.
        /// Replace removes every occurrence of "Skill_", not only a leading one.
        /// </summary>
        public void AddSkill(string sname)
        {
            if (string.IsNullOrEmpty(sname))
            {
                return;
            }

            string name = sname.Replace("Skill_", string.Empty);

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            SkillIDEnum skillId = (SkillIDEnum)UtilConvert.ToEnum<SkillIDEnum>(name);

            if (skillId <= SkillIDEnum.NullSkill)
            {
                return;
            }

            if (avaliableSkills.Contains(skillId))
            {
                return;
            }

            avaliableSkills.Add(skillId);

            this.AddSkill(skillId);

            // The SortedList is read by key, so this visits the buttons registered under keys 0 up
            // to Count - 1 and stops at the first whose TryAddSkill succeeds.
            for (int i = 0; i < m_skillButtons.Count; i++)
            {
                UI_SkillBtn skillBtn = m_skillButtons[i];
                if (skillBtn.TryAddSkill())
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns null both for an out-of-range index and for a NullSkill placeholder slot.
        /// </summary>
        public PlayerSkill GetSkill(int index)
        {
            return index < 0 || index >= m_playerSkills.Count ? null : m_playerSkills[index];
        }

        public PlayerSkill GetSkill(SkillIDEnum id)
        {
            foreach (PlayerSkill skill in m_playerSkills)
            {
                if (skill != null && skill.id == id)
                {
                    return skill;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns -1 when the skill is not in the list; a null argument finds the first
        /// placeholder slot.
        /// </summary>
        public int GetSkillIndex(PlayerSkill skill)
        {
            return this.m_playerSkills.IndexOf(skill);
        }

        /// <summary>
        /// The Unity truthiness test also rejects a destroyed skill; currentSkill is updated only
        /// after the skill's own UseSkill call returns.
        /// </summary>
        public void UseSkill(int index)
        {
            var skill = this.GetSkill(index);

            if (skill && skill.isUsable)
            {
                skill.UseSkill(this);
                this.currentSkill = skill;
            }
        }

        public int SkillAmount
        {
            get
            {
                return this.m_playerSkills.Count;
            }
        }

        /// <summary>
        /// Energy equal to the cost is enough, e.g. 5 energy for a cost of 5 returns true; nothing
        /// is deducted here.
        /// </summary>
        public bool CheckEnergy(PlayerSkill skill)
        {
            if (skill != null && this.GetEnergy() >= skill.energyCost)
            {
                return true;
            }
            return false;
        }

        //显示技能按钮
        public void AddSkillButton(UI_SkillBtn btn, int index)
        {
            // The first registration for an index wins: a second button with the same index is
            // logged as an error and not stored.
            if (m_skillButtons == null)
            {
                m_skillButtons = new SortedList<int, UI_SkillBtn>();
            }

            if (!m_skillButtons.ContainsKey(index))
            {
                m_skillButtons.Add(index, btn);
            }
            else
            {
                UniLog.LogError("Skill Index Error.Already Exist:" + index + "," + btn + ",");
            }
        }
        #endregion

        //display in game ui...
        #region Troop
        public bool isTeamPuttingIn
        {
            // True while any deployed team leader is cooling down; false when the roster is empty.
            get
            {
                if (mTeamLeadersInBattle != null && mTeamLeadersInBattle.Count > 0)
                {
                    for (int i = 0; i < mTeamLeadersInBattle.Count; i++)
                    {
                        TeamLeaderInBattle teamleaderInBattle = mTeamLeadersInBattle[i];
                        if (teamleaderInBattle.IsCD)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Team color index...
        /// </summary>
        public int teamColorIndex
        {
            // When DisplayOpposite is set, the colors are swapped: a Player-tagged side uses the
            // PlayerAI color and any other tag uses the Player color.
            get
            {
                if (this.DisplayOpposite)
                {
                    if (this.playerTag == PlayerTag.Player)
                        return PlayerSetting.GetColorIndex(PlayerTag.PlayerAI);
                    else
                        return PlayerSetting.GetColorIndex(PlayerTag.Player);
                }
                return PlayerSetting.GetColorIndex(this.playerTag);
            }
        }

        public bool DisplayOpposite
        {
            get
            {
                // Only an asynchronous PvP replay that is not in attack mode shows the swapped
                // colors.
                if (GameMgr.gameType == GameType.AsyncPVP_Replay && !GameMgr.Data.battleDataContainer.isAttackMode)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// 兵团
        /// </summary>
        public List<TeamLeader> teamLeaders
        {
            // Returns the live list, so callers that modify it change the roster used by
            // InitTeamLeader and GetTeamLeader.
            get
            {
                return m_teamLeaders;
            }
        }

        #region TeamManager-Behaviour...
        public TeamManager teamManager { get { return this.mTM; } }

        /// <summary>
        /// Also creates the touch receiver bound to this player, which StartTeam and OnTouch rely
        /// on.
        /// </summary>
        private void InitTeamManager()
        {
            mTM = gameObject.AddMissingComponent<TeamManager>();
            InitTouch();
        }

        /// <summary>
        /// Only drops the references; the TeamManager component itself stays on the GameObject.
        /// </summary>
        private void TerminateTeamManager()
        {
            mTM = null;
            TerminateTouch();
        }

        private void StartTeam()
        {
            if (mTouch != null)
                mTouch.OnStart();
        }
        #endregion

        #region Touch
        public UI_EasyTouchReceiver Touch
        {
            get { return mTouch; }
        }
        private void InitTouch()
        {
            mTouch = new UI_EasyTouchReceiver(this);
        }
        private void TerminateTouch()
        {
            mTouch = null;
        }
        /// <summary>
        /// Reached through PlayerManager.OnTouch after the touch's player id has been matched with
        /// this player's id.
        /// </summary>
        public void OnTouch(NetEasyTouch touch)
        {
            mTouch.Dispatch(touch);
        }
        #endregion

        #region team info...
        
        /// <summary>
        /// Linear search that returns the first leader with a matching id, or null; only leaders
        /// kept after LoadPlayerConfig's filtering can be found.
        /// </summary>
        public TeamLeader GetTeamLeader(TeamLeaderID id)
        {
            foreach (TeamLeader leader in m_teamLeaders)
            {
                if (leader.teamLeaderID == id)
                {
                    return leader;
                }
            }

            return null;
        }

        /// <summary>
        /// 获得士兵数量信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="init"></param>
        /// <param name="current"></param>
        public void GetTeamMemCount(TeamLeaderID id, ref int init, ref int current)
        {
            // When no leader matches, init and current keep the values the caller passed in.
            TeamLeader leader = GetTeamLeader(id);
            if (leader != null)
            {
                init = leader.InitNumber;
                current = leader.CurrentNumber;
            }
        }

        /// <summary>
        /// Checks the selected ids, not the loaded leaders, so an id can count as available even
        /// without a matching TeamLeader.
        /// </summary>
        public bool IsTeamLeaderAvailable(TeamLeaderID id)
        {
            return selectedTeamLeaders.Contains(id);
        }

        #endregion

        #region initalize team...
        
        public int TeamLeaderCount
        {
            get { return m_teamLeaders.Count; }
        }

        /// <summary>
        /// Sorts highest cost first and rebuilds the in-battle list in that order; e.g. costs 3, 8,
        /// 5 become 8, 5, 3. List.Sort is not stable, so leaders of equal cost may come out in
        /// either relative order.
        /// </summary>
        protected void InitTeamLeader()
        {
            m_teamLeaders.Sort(new Comparison<TeamLeader>(CompareTeamleaderByCost));
            InitTeamLeaderInBattle(m_teamLeaders);
        }

        /// <summary>
        /// Descending comparison: a cheaper a sorts after b. A null on either side compares as
        /// equal.
        /// </summary>
        protected int CompareTeamleaderByCost(TeamLeader a, TeamLeader b)
        {
            if (a == null || b == null)
            {
                return 0;
            }

            int v1 = a.Cost;
            int v2 = b.Cost;
            if (v1 < v2)
            {
                return 1;
            }
            else if (v1 == v2)
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Cleared first so repeated initialization keeps no entries from an earlier roster.
        /// Leaders with no initial members are skipped, so indices here can differ from those in
        /// m_teamLeaders.
        /// </summary>
        private void InitTeamLeaderInBattle(List<TeamLeader> teamleaders)
        {
            mTeamLeadersInBattle.Clear();
            for (int i = 0, imax = teamleaders.Count; i < imax; ++i)
            {
                AddTeamLeaderIntoBattle(teamleaders[i]);
            }
        }

        public int TeamLeaderInBattleCount
        {
            get { return mTeamLeadersInBattle != null ? mTeamLeadersInBattle.Count : 0; }
        }

        /// <summary>
        /// 将兵团加入战斗
        /// </summary>
        /// <param name="tl"></param>
        /// <returns></returns>
        public TeamLeaderInBattle AddTeamLeaderIntoBattle(TeamLeader tl)
        {
            // Leaders that are null or have no initial members are refused with null. Otherwise an
            // existing entry with the same TeamLeaderID is returned instead of adding a duplicate.
            if (tl != null && tl.InitNumber > 0)
            {
                TeamLeaderInBattle temp = mTeamLeadersInBattle.Find((TeamLeaderInBattle x) => { return x.teamleader.teamLeaderID.Equals(tl.teamLeaderID); });
                if (temp != null)
                    return temp;
                TeamLeaderInBattle teamleaderInBattle = new TeamLeaderInBattle(tl);
                mTeamLeadersInBattle.Add(teamleaderInBattle);
                return teamleaderInBattle;
            }
            return null;
        }

        /// <summary>
        /// 按索引获取战斗上的兵团
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public TeamLeaderInBattle GetTeamLeaderInBattle(int index)
        {
            // Returns null for indices outside the list.
            if (index >= 0 && index < mTeamLeadersInBattle.Count)
            {
                return mTeamLeadersInBattle[index];
            }

            return null;
        }

        /// <summary>
        /// 按id获取战斗上的兵团
        /// </summary>
        /// <param name="tlid"></param>
        /// <returns></returns>
        public TeamLeaderInBattle GetTeamLeaderInBattle(TeamLeaderID tlid)
        {
            // Skips null entries and entries without a leader; returns the first match.
            for (int i = 0, imax = mTeamLeadersInBattle.Count; i < imax; ++i)
            {
                if ((mTeamLeadersInBattle[i] != null) &&
                    (mTeamLeadersInBattle[i].teamleader != null) &&
                    mTeamLeadersInBattle[i].teamleader.teamLeaderID.Equals(tlid))
                {
                    return mTeamLeadersInBattle[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 获得最近的团队
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public Team GetNearestTeam(Vector3 pos)
        {
            // Entries without a deployed team are skipped, and the result is null when no team is
            // deployed. Because the comparison is strict, the earlier team is kept when two
            // distances are equal.
            Team team = null;
            for (int i = 0, imax = mTeamLeadersInBattle.Count; i < imax; ++i)
            {
                if (mTeamLeadersInBattle[i] == null || mTeamLeadersInBattle[i].team == null)
                    continue;
                if (team == null ||
                    Util2D.Distance2D(team.CurrentPosition, pos) > Util2D.Distance2D(mTeamLeadersInBattle[i].team.CurrentPosition, pos))
                {
                    team = mTeamLeadersInBattle[i].team;
                }
            }
            return team;

        }

        /// <summary>
        /// 是否有兵遣兵资格
        /// </summary>
        /// <returns></returns>
        public bool CanAnyTeamLeaderReinforce()
        {
            // An entry qualifies if the player can pay its cost, or if it has not been put in yet
            // regardless of energy. With 4 energy and two put-in leaders costing 5 and 6 the
            // result is false; an empty list also gives false.
            foreach (TeamLeaderInBattle teamleaderInBattle in mTeamLeadersInBattle)
            {
                if (this.GetEnergy() >= teamleaderInBattle.Cost || teamleaderInBattle.putIn == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 在指定位置插入兵团
        /// </summary>
        /// <param name="index"></param>
        /// <param name="tl"></param>
        /// <returns></returns>
        public TeamLeaderInBattle InsertTeamLeaderIntoBattle(int index, TeamLeader tl)
        {
            // Uses the same filtering and de-duplication as AddTeamLeaderIntoBattle but inserts at
            // index, which List.Insert requires to be between 0 and Count inclusive.
            if (tl != null && tl.InitNumber > 0)
            {
                TeamLeaderInBattle temp = mTeamLeadersInBattle.Find((TeamLeaderInBattle x) => { return x.teamleader.teamLeaderID.Equals(tl.teamLeaderID); });
                if (temp != null)
                    return temp;
                TeamLeaderInBattle teamleaderInBattle = new TeamLeaderInBattle(tl);
                mTeamLeadersInBattle.Insert(index, teamleaderInBattle);
                return teamleaderInBattle;
            }
            return null;
        }

        /// <summary>
        /// 获取损失的兵团
        /// </summary>
        /// <returns></returns>
        public List<BattledTeamLeader> GetTeamLeadersLost()
        {
            // Covers only leaders for which IsPlayerRealLeader is true. Each one gets an entry
            // even if it lost nothing, and each lost unit type records its count together with the
            // unit's current level from the unit data.
            List<BattledTeamLeader> list = new List<BattledTeamLeader>();
            for (int i = 0; i < mTeamLeadersInBattle.Count; ++i)
            {
                TeamLeaderInBattle t = mTeamLeadersInBattle[i];
                if(t == null || t.teamleader == null || t.teamleader.IsPlayerRealLeader() == false)
                {
                    continue;
                }

                BattledTeamLeader btl = new BattledTeamLeader();
                btl.diedUnits = new List<TeamLeaderDiedUnit>();
                btl.id = (int)t.teamleader.teamLeaderID;

                Dictionary<UnitIDEnum, int> dict = t.teamleader.GetLostMembers();
                foreach(UnitIDEnum unitId in dict.Keys)
                {
                    TeamLeaderDiedUnit diedUnit = new TeamLeaderDiedUnit();
                    diedUnit.id = (int)unitId;
                    diedUnit.count = dict[unitId];
                    diedUnit.level = GameMgr.Data.unitData.GetUnitLevel(unitId);
                    btl.diedUnits.Add(diedUnit);
                }

                list.Add(btl);
            }
            return list;
        }
        #endregion
        #endregion

        #region player units and buildings

        public List<Unit> playerUnits
        {
            get
            {
                // Refreshes the cached list from UnitManager on every read, using the tag string,
                // and returns that same list instance, so a reference a caller holds changes on
                // the next access.
                UnitManager.GetUnitsByTag<Unit>(playerTagStr, ref m_playerUnits);
                return m_playerUnits;
            }
        }

        public List<Building> playerBuildings
        {
            get
            {
                UnitManager.GetUnitsByTag<Building>(playerTagStr, ref m_playerBuildings);

                // Removing from the back drops entries without a battle component without skipping
                // the next one.
                for (int i = m_playerBuildings.Count - 1; i >= 0; --i)
                {
                    Building building = m_playerBuildings[i];

                    if (building.battle == null)
                    {
                        m_playerBuildings.RemoveAt(i);
                    }
                }
                return m_playerBuildings;
            }
        }

        /// <summary>
        /// Requires strictly more gold than the cost, so gold exactly equal to goldCost is
        /// rejected.
        /// </summary>
        public bool IsUnitCanCreate(Unit unit)
        {
            if (unit == null)
            {
                return false;
            }
            return gold > unit.goldCost;
        }

        /// <summary>
        /// Deducts the cost without checking the balance.
        /// </summary>
        public void OnUnitCreate(Unit unit)
        {
            if (unit == null)
            {
                return ;
            }
            CostGold(unit.goldCost);
        }

        public Building GetBuilding(UnitIDEnum id, int level)
        {
            // Each playerBuildings access in this loop re-queries UnitManager; the first building
            // matching both id and level is returned.
            for(int i=0;i<playerBuildings.Count;i++)
            {
                Building b = playerBuildings[i];
                if(b!=null && b.unitID == id && b.level == level)
                {
                    return b;
                }
            }
            return null;
        }

        /// <summary>
        /// Warms the object pool with each member's unit prefab for every selected leader that was
        /// loaded; selected ids with no loaded leader are skipped.
        /// </summary>
        protected void PreloadUnit()
        {
            foreach (var teamLeaderId in selectedTeamLeaders)
            {
                TeamLeader teamLeader = GetTeamLeader(teamLeaderId);
                if (teamLeader != null)
                {
                    foreach (var teamMember in teamLeader.members)
                    {
                        BaseUnit unitPrefab = PrefabsManager.GetPrefab(teamMember.unitID);       //尽量提前load
                        if (unitPrefab)
                        {
                            PoolToolManager.Preload(unitPrefab.gameObject);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Delegates spawning to the base building's spawn component; returns null when the player
        /// has no base building or the base has no spawn.
        /// </summary>
        public BaseUnit CreateUnit(UnitIDEnum id)
        {
            if (baseBuilding != null && baseBuilding.spawn != null)
            {
                return baseBuilding.spawn.SpawnUnit(id);
            }
            return null;
        }

        public void InitUnits()
        {
        }
    }

}
