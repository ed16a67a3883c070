/*
 * Groups a player's units into one team and keeps that group in step with the team's UI component
 * and with an AI team obtained from AITeamMgr. Units join through AddUnits, which only admits
 * living units of this team's player. The team subscribes to each member's event callback, so
 * death, destruction or a change of owner removes the unit. When the last member leaves, the team
 * destroys its own GameObject, except in team-leader UI mode. Player commands pass a touch filter
 * before they go to the AI manager. OnDestroy unsubscribes from the remaining members, tears down
 * the AI team and reports TeamId through OnTeamDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{    
public class Team : PvpBehaviour
{    
    private const string s_Team_Prefab_Path = "Game/Team";

    /// <summary>
    /// Team-leader configuration, assigned only by SetTeamConfig; InitLeaderSkill, HasLostUnit and
    /// GetLostUnits read through it, so SetTeamConfig must run before any of them.
    /// </summary>
    TeamLeaderInBattle mConfig;
    TeamLeaderSkillBase m_leaderSkill;

    int     m_id;
    public TeamLeaderSkillBase LeaderSkill
    {
        get { return m_leaderSkill; }
    }
    /// <summary>
    /// Takes the leader skill from the stored config and applies OnUnitCreated to the list passed
    /// in, not to mUnits.
    /// </summary>
    public void InitLeaderSkill(List<Unit> units)
    {
        m_leaderSkill = mConfig.teamleader.m_skill;
        if(m_leaderSkill != null)
        {
            for (int i = 0; i < units.Count; ++i)
            {
                m_leaderSkill.OnUnitCreated(units[i]);
            }
        }
    }
    /// <summary>
    /// Replaces the leader skill and applies it to every current member; units appended later
    /// receive it through AppendUnit.
    /// </summary>
    public void SetTeamConfig(TeamLeaderInBattle c) 
    { 
        mConfig = c;

        m_leaderSkill = c.teamleader.m_skill;
        if(m_leaderSkill != null)
        {
            for (int i = 0; i < mUnits.Count; ++i)
            {
                m_leaderSkill.OnUnitCreated(mUnits[i]);
            }
        }
    }

    protected override void RealAwake()
    {
        InitTeamAI();
    }

    /// <summary>
    /// Member list; OnDestroy sets it to null, which is why the accessors below test for null or go
    /// through HasUnits.
    /// </summary>
    List<Unit>  mUnits = new List<Unit>();
    /// <summary>
    /// Holds the whole list that Create was given; DeleteUnitAt takes a unit out of it when the
    /// unit leaves the team.
    /// </summary>
    List<Unit>  mPartners = new List<Unit>();

    /// <summary>
    /// Starts as a no-op delegate so OnDestroy can invoke it without a null check; the argument is
    /// TeamId.
    /// </summary>
    public System.Action<int> OnTeamDestroy = new System.Action<int>(a => { });

    bool mWillDestroy = false;
    /// <summary>
    /// Starting at -60 lets the first GetInBattle call pass its 60-second check once PvpTime.time
    /// is above 0.
    /// </summary>
    float   mLastBattleTime = -60.0f;

    /// <summary>
    /// Drops destroyed units first, so CheckEmpty judges only live members and disbands a team that
    /// starts with none.
    /// </summary>
    void Start()
    {
        CheckInvalidUnit();
        if (CheckEmpty())
        {
            return;
        }
    }

    protected override
    void OnDestroy()
    {
        // The base teardown runs first, then each member still listed is unsubscribed so no
        // callback reaches this destroyed team.
        base.OnDestroy();

        // unregister events
        for(int i = 0, icount = mUnits.Count; i < icount; i++)
        {
            Unit u = mUnits[i];
            if(u == null)
            {
                continue;
            }
            u.UnitEventCallback -= this.HandleOnUnitEventCallback;
        }

        mPartners.Clear();
        mUnits.Clear();
        // A null list turns later AddUnits, UnitCount, HasUnits and CanTouchTactics calls into
        // no-ops.
        mUnits = null;

        DestroyTeamAI();

        OnTeamDestroy(TeamId);
    }
    public int UnitCount {
        get {
            return mUnits != null ? mUnits.Count : 0;
        }
    }
    public int id
    {
        get { return m_id; }
        set { m_id = value; }
    }


    /// <summary>
    /// Fetched lazily and cached in mUI; Unity's == null also reports a destroyed component, which
    /// triggers a fresh lookup.
    /// </summary>
    public valriren.UI.UI_Team UI
    {
        get
        {
            if(mUI == null)
            {
                mUI = GetComponent<valriren.UI.UI_Team>();
            }
            return mUI;
        }
    }

    /// <summary>
    /// Write-only: it pushes the flag to the UI and sets the canTactics mask on each live member
    /// present now; units added afterwards are not updated here.
    /// </summary>
    public bool CanTouchTactics
    {
        set
        {
            var ui = this.UI;

            if(ui)
            {
                ui.CanTouchTactics = value;
            }

            if(mUnits != null)
            {
                for(int i = 0, icount = mUnits.Count; i < icount; i++)
                {
                    if(mUnits[i])
                    {
                        mUnits[i].SetMask(UnitMask.canTactics, value);
                    }
                }
            }
        }
    }

    public Vector3 PutInPos { get; set; }
    /// <summary>
    /// Uses the first member's position and falls back to PutInPos when the team has no units.
    /// </summary>
    public Vector3 CurrentPosition
    {
        get {
            if(HasUnits)
            {
                return mUnits[0].unitTransform.position;
            }

            return PutInPos;
        }
    }

    /// <summary>
    /// Appends to the caller's lists without clearing them; null entries are skipped.
    /// </summary>
    public void DevideSkyGround(List<Unit> skyUnits, List<Unit> groundUnits)
    {
        if(mUnits == null || mUnits.Count < 1)
        {
            return;
        }

        for(int i = 0, icount = mUnits.Count; i < icount; i++)
        {
            var unit = mUnits[i];
            if(unit == null)
            {
                continue;
            }

            if(unit.isFlyUnit)
            {
                skyUnits.Add(unit);
            }
            else
            {
                groundUnits.Add(unit);
            }
        }
    }

    public void AddUnit(Unit u)
    {
        List<Unit> us = new List<Unit>();
        us.Add(u);
        AddUnits(us);
    }
    public void AddUnits(List<Unit> units)
    {
        AddUnits(units, true);
    }
    /// <summary>
    /// bUpdate is forwarded to UI.AddUnits, which runs once after the loop whether or not any unit
    /// was accepted; Create passes false, while the public overload passes true.
    /// </summary>
    void AddUnits(List<Unit> units, bool bUpdate)
    {
        if(mUnits == null)
        {
            return;
        }

        if (units == null || units.Count <= 0)
        {
            return;
        }
        for (int j = 0, jcount = units.Count; j < jcount; ++j)
        {
            Unit u = units[j];
            if(u == null)
            {
                continue;
            }

            // The unit is handed to the team AI only when AppendUnit accepted it as a new member.
            int countBefore = mUnits.Count;
            AppendUnit(u);
            if (mUnits.Count > countBefore)
            {
                TeamAIAddUnit(u.gameObject);
            }
        }
        if(UI)
        {
            UI.AddUnits(bUpdate);
        }
    }
    /// <summary>
    /// Walks backwards because DeleteUnitAt removes index i, which leaves the lower indices still
    /// to be visited in place.
    /// </summary>
    void  CheckInvalidUnit()
    {
        for (int i = mUnits.Count - 1; i >= 0; i--)
        {
            Unit u = mUnits[i];
            if (!u)
            {
                // A destroyed unit's gameObject cannot be read; the team AI drops destroyed
                // members itself.
                DeleteUnitAt(i);
            }
        }
    }
    /// <summary>
    /// Walks backwards because RemoveAllUnits passes mUnits itself. With three members, indices 2,
    /// 1 and 0 are removed in turn and each stays valid, whereas a forward walk would skip units as
    /// the list shrinks. The final removal can disband the team through CheckEmpty.
    /// </summary>
    public void RemoveUnits(List<Unit> units)
    {
        if(mUnits == null || units == null || units.Count <= 0)
        {
            return;
        }

        int icount = units.Count;
        for(int i = icount - 1; i >= 0; i--)
        {
            RemoveUnit(units[i]);
        }
    }
    public void RemoveAllUnits()
    {
        RemoveUnits(mUnits);
    }

    #region 队伍Team ID
    /// <summary>
    /// Shares m_id with the id property.
    /// </summary>
    public int TeamId
    {
        get { return m_id; }
        set { m_id = value; }
    }
    #endregion //队伍Team ID

    /// <summary>
    /// Returns true when the team has no units; an empty team is disbanded unless
    /// UI_Mode.TeamLeaderMode is set, in which case it stays alive.
    /// </summary>
    bool CheckEmpty()
    {
        if(HasUnits)
        {
            return false;
        }
        //队伍没有活的Unit,该队伍销毁
        if (!UI_Mode.TeamLeaderMode)
        {
            Disbanded();
        }


        return true;
    }

    public List<Unit> TeamUnits { get { return mUnits; } }
    public bool WillDestroy { get { return mWillDestroy; } }

    /// <summary>
    /// WillDestroy turns true at once, while Unity carries out GameObject.Destroy later in the
    /// frame; OnDestroy then unsubscribes again.
    /// </summary>
    public  void    Disbanded()
    {
        mWillDestroy = true;

        for(int i = 0, icount = mUnits.Count; i < icount; i++)
        {
            Unit u = mUnits[i];
            if(u == null)
            {
                continue;
            }
            u.UnitEventCallback -= this.HandleOnUnitEventCallback;
        }
        GameObject.Destroy(gameObject);
    }
    /// <summary>
    /// Every unit passes through AppendUnit, so units that are dead, belong to another player or
    /// are already members are not added.
    /// </summary>
    public void Merge(Team other)
    {
        if(mUnits == null) { return; }
        if(other == null) { return; }
        if(other.TeamUnits == null) { return; }
        if(other.TeamUnits.Count <= 0) { return; }

        AddUnits(other.TeamUnits);
    }
    /// <summary>
    /// A change of owner also removes the unit, matching AppendUnit's rule that members belong to
    /// this team's player.
    /// </summary>
    private void    HandleOnUnitEventCallback(UnitEventInfo obj)
    {
        if(obj.unitEvent == UnitEvent.UnitDead || 
            obj.unitEvent == UnitEvent.UnitDestroy ||
            obj.unitEvent == UnitEvent.PlayerOwnerChange)
        {
            Unit u = obj.sender as Unit;
            if(u)
            {
                RemoveUnit(u);
            }
        }
    }
    /// <summary>
    /// Notifies at most once per 60 seconds of PvpTime: a call at t=10 notifies and records 10, a
    /// call at t=50 is skipped (50-10=40), and a call at t=71 notifies.
    /// </summary>
    void                GetInBattle(Vector3 pos)
    {
        if(PvpTime.time - mLastBattleTime > 60.0f)
        {
            mLastBattleTime = PvpTime.time;

            UI_TouchOnTeam.OnTeamGetInBattle(pos);
        }
    }
    // helper
    public bool HasUnits
    {
        get
        {
            return mUnits != null && mUnits.Count > 0;
        }
    }

    /// <summary>
    /// IndexOf returns -1 for a non-member, and DeleteUnitAt ignores that index.
    /// </summary>
    private void RemoveUnit(Unit u)
    {
        if(u == null || !HasUnits)
        {
            return;
        }

        DeleteUnitAt(mUnits.IndexOf(u));
    }
    /// <summary>
    /// Order matters: the unit is detached first, then removed from the list, so that CheckEmpty
    /// sees the list without it.
    /// </summary>
    void DeleteUnitAt(int i)
    {
        if(!HasUnits)
        {
            return;
        }
        if(i < 0 || i >= mUnits.Count)
        {
            return;
        }
        Unit u = mUnits[i];

        if (mPartners.Contains(u))
        {
            mPartners.Remove(u);
        }

        DeleteUnit(u);
        mUnits.RemoveAt(i);
        CheckEmpty();
    }
    /// <summary>
    /// Undoes what AppendUnit set up: the AI membership, the event subscription, the unit's Team
    /// reference and the UI entry.
    /// </summary>
    void    DeleteUnit(Unit u)
    {
        if(u == null)
        {
            return;
        }
        u.ClearTeamCircle(true);
        
        TeamAIRemoveUnit(u.gameObject);

        u.UnitEventCallback -= this.HandleOnUnitEventCallback;
        u.Team = null;
        if(UI)
        {
            UI.DeleteUnit(u);
        }
    }
    /// <summary>
    /// Rejects null, dead, foreign-owned and duplicate units; AddUnits detects acceptance by the
    /// growth of mUnits.
    /// </summary>
    void    AppendUnit(Unit u)
    {
        if(u == null)
        {
            return;
        }
        if(u.isDead)
        {
            return;
        }
        if(u.playerOwner != player)
        {
            return;
        }
        if(mUnits.Contains(u))
        {
            return;
        }

        u.UnitEventCallback += this.HandleOnUnitEventCallback;
        mUnits.Add(u);
        u.Team = this;

        if(UI)
        {
            UI.AppendUnit(u);
        }
        if(m_leaderSkill != null)
        {
            m_leaderSkill.OnUnitCreated(u);
        }
    }

    #region team number
    /// <summary>
    /// Compares the current member count with the configured InitNumber.
    /// </summary>
    public bool HasLostUnit
    {
        get
        {
            return this.UnitCount < mConfig.teamleader.InitNumber;
        }
    }
    /// <summary>
    /// Counts members per unitID, then lists the shortfall of each configured member entry. With a
    /// config of A×3 and B×2 and members A×1 and B×3, the result is [A, A]; B's surplus gives -1,
    /// so its loop adds nothing and does not offset A. IDs that are not in the config are ignored.
    /// </summary>
    public UnitIDEnum[] GetLostUnits()
    {
        Dictionary<UnitIDEnum, int> unitCounts = new Dictionary<UnitIDEnum, int>();
        for (int i = 0, icount = mUnits.Count; i < icount; ++i)
        {
            Unit u = mUnits[i];
            if (u == null)
            {
                continue;
            }
            UnitIDEnum id = u.unitID;

            if (unitCounts.ContainsKey(id))
            {
                unitCounts[id] += 1;
            }
            else
            {
                unitCounts[id] = 1;
            }
        }

        TeamLeaderInBattle c = mConfig;
        List<UnitIDEnum> ret = new List<UnitIDEnum>();
        var teamMembersData = c.teamleader.members;
        for(int i = 0; i < teamMembersData.Count; i++)
        {
            TeamMemberInfo tmi = teamMembersData[i];
            int icount = tmi.initNumber;
            UnitIDEnum id = tmi.unitID;

            if(unitCounts.ContainsKey(id))
            {
                icount -= unitCounts[id];
            }

            for(int j = 0; j < icount; j++)
            {
                ret.Add(tmi.unitID);
            }
        }
        return ret.ToArray();
    }
    #endregion

    #region factory
    /// <summary>
    /// Returns null for an empty list or a null player. The player is assigned before AddUnits
    /// because AppendUnit compares each unit's owner with it, and mPartners receives the full input
    /// list.
    /// </summary>
    public static Team Create(List<Unit> units, bool bFormed, int id, Player p)
    {
        if(units.Count < 1 || p == null)
        {
            return null;
        }

        GameObject go = UtilGO.Load(s_Team_Prefab_Path);
        Team t = go.GetComponent<Team>();
        if(t == null)
        {
            return null;
        }

        t.player = p;
        t.AddUnits(units, false);
        if(t && t.UI)
        {
            t.UI.Seq = id;
        }
        t.TeamId = id;

        t.mPartners.AddRange(units);

        return t;
    }
    #endregion
    #region factory
    /// <summary>
    /// Sets only the player and the id; the player setter copies the tag only when p is non-null.
    /// </summary>
    public static Team CreateEmpty(bool bFormed, int id, Player p)
    {
        GameObject go = UtilGO.Load(s_Team_Prefab_Path);
        Team t = go.GetComponent<Team>();
        if(t == null)
        {
            return null;
        }

        t.player = p;
        t.TeamId = id;

        return t;
    }
    #endregion


    #region 团队指令AI
    /// <summary>
    /// Last command given through Command, read by CurCommandType; HoldOn, ForceMove, MoveAndAttack
    /// and ForceAttack leave it unchanged.
    /// </summary>
    TeamCommand m_command;
    /// <summary>
    /// Begins at -1, so the first addCommandID call makes it 0.
    /// </summary>
    int mCommandID = -1;



    public TeamCommandType CurCommandType
    {
        get 
        { 
            TeamCommandType cmdType = TeamCommandType.None;
            if (m_command != null)
            {
                cmdType = m_command.CommandType;
            }
            return cmdType;
        }
    }
    public int commandID
    {
        get { return mCommandID; }
    }
    public void addCommandID() 
    {
        mCommandID++;
    }

    #region AI
    /// <summary>
    /// m_teamList receives m_teamAI even when the manager is missing and it stays null; commands
    /// are sent as this one-element list.
    /// </summary>
    private void InitTeamAI()
    {
        m_aiTeamMgr = AITeamMgr.GetInstance();
        if (m_aiTeamMgr != null)
        {
            m_teamAI = m_aiTeamMgr.CreateOriginalAITeam();
        }
        m_teamList.Add(m_teamAI);
    }

    void TeamAIRemoveUnit(GameObject unitGO)
    {
        if (m_teamAI != null && m_aiTeamMgr != null)
        {
            m_aiTeamMgr.RemoveUnit(m_teamAI, unitGO);
        }
    }

    void TeamAIAddUnit(GameObject unitGO)
    {
        if (m_teamAI != null && m_aiTeamMgr != null)
        {
            m_aiTeamMgr.AddUnit(m_teamAI, unitGO);
        }
    }

    /// <summary>
    /// After this the list is empty and m_teamAI is null, so TeamAIAddUnit and TeamAIRemoveUnit do
    /// nothing.
    /// </summary>
    void DestroyTeamAI()
    {
        if (m_aiTeamMgr != null)
        {
            m_aiTeamMgr.DestroyAITeam(m_teamAI);
        }
        m_teamAI = null;
        m_teamList.Clear();
    }
    #endregion
    #region command
    AITeam m_teamAI;
    List<AITeam> m_teamList = new List<AITeam>();
    AITeamMgr m_aiTeamMgr;

    public AITeam AI { get { return m_teamAI; } }

    public void Command(TeamCommand command)
    {
        m_command = command;
        if (m_aiTeamMgr != null)
        {
            m_aiTeamMgr.Command(m_teamList, command);
        }
    }
    public void HoldOn()
    {
        if (m_aiTeamMgr != null)
        {
            m_aiTeamMgr.Command(m_teamList, new TeamCommand_Hold());
        }
    }
    /// <summary>
    /// The touch filter may drop the command; the target marker uses the mUI field, which is filled
    /// only once the UI property has been read.
    /// </summary>
    public void ForceMove(Vector3 moveTo)
    {
        if(ShouldIgnorCommand(UnitCommandType.ForceMove, moveTo))
        {
            return;
        }

        if(mUI)
        {
            mUI.SetTarget(moveTo);
        }

        if (m_aiTeamMgr != null)
        {
            m_aiTeamMgr.Command(m_teamList, new TeamCommand_ForceMove(moveTo));
        }
    }
    public void MoveAndAttack(Vector3 moveTo)
    {
        if(ShouldIgnorCommand(UnitCommandType.MoveAttack, moveTo))
        {
            return;
        }

        if(mUI)
        {
            mUI.SetTarget(moveTo);
        }

        if (m_aiTeamMgr != null)
        {
            m_aiTeamMgr.Command(m_teamList, new TeamCommand_MoveAttack(moveTo));
        }
    }
    /// <summary>
    /// Targets without a battle are ignored, and the filter is keyed on the target object rather
    /// than on a position.
    /// </summary>
    public void ForceAttack(BaseUnit target)
    {
        if (target == null || target.battle == null)
        {
            return;
        }

        if(ShouldIgnorCommand(UnitCommandType.ForceAttack, target))
        {
            return;
        }

        if(mUI)
        {
            mUI.SetTarget(target.unitTransform.position);
        }

        if (m_aiTeamMgr != null)
        {
            m_aiTeamMgr.Command(m_teamList, new TeamCommand_ForceAttack(target.gameObject));
        }
    }
    #endregion

    #endregion

    Player mPlayer;
    /// <summary>
    /// Without an assigned player, it looks one up by this GameObject's tag; the setter copies the
    /// player's tag onto the team, so later lookups find the same player.
    /// </summary>
    public Player player
    {
        get
        {
            if(mPlayer == null)
            {
                mPlayer = PlayerManager.GetPlayer(tag);
            }

            return mPlayer;
        }
        set
        {
            mPlayer = value;
            if(mPlayer)
            {
                tag = mPlayer.tag;
            }
        }
    }

    #region utils
    /// <summary>
    /// Reading this.UI and o.UI fills both cached mUI fields before they are used.
    /// </summary>
    public bool Overlaps(Team o)
    {
        if(this.UI == null || o == null || o.UI == null)
        {
            return false;
        }
        return mUI.Overlaps(o.mUI);
    }
    public bool IsNear(Team o, float dis)
    {
        if(this.UI == null || o == null || o.UI == null)
        {
            return false;
        }
        return mUI.IsNear(o.UI, dis);
    }

    bool ShouldIgnorCommand(UnitCommandType type, Vector3 pos)
    {
        return ShouldIgnorCommand(type, pos, null);
    }
    bool ShouldIgnorCommand(UnitCommandType type, UnityEngine.Object target)
    {
        return ShouldIgnorCommand(type, Vector3.zero, target);
    }
    /// <summary>
    /// The filter is created on first use with the arguments 1.0f and 32.0f. The position overload
    /// passes a null target, and the target overload passes Vector3.zero.
    /// </summary>
    bool ShouldIgnorCommand(UnitCommandType type, Vector3 pos, UnityEngine.Object target)
    {
        if(mTouchFilter == null)
        {
            mTouchFilter = new TouchFiltration(1.0f, 32.0f);
        }
        return mTouchFilter.ShouldIgnorCommand(type, pos, target);
    }
    #endregion

    #region components
    private valriren.UI.UI_Team mUI;
    #endregion

    #region command history
    TouchFiltration mTouchFilter;
    #endregion
}


}
