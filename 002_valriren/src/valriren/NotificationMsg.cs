/*
 * Flattens server attack and defence battle messages into one shape for the notification UI: id,
 * replay, read and win flags, the opposing player, merged casualties and rewards.
 * AllNotificationMsg keeps one list per side. LoadByServer rebuilds both lists from the player
 * data, and AddMsg extends the attack list one message at a time. Both constructors merge died
 * units across all team leaders by unit id, so each id appears only once in m_killedUnits.
 */
using System.Collections.Generic;
using valriren.GameServer.Models;
using valriren;

namespace valriren
{
	public class NotificationMsg
	{
		public int m_id;
		public string m_replayID;
		/// <summary>
		/// ReplayNofitication.SetRead changes this flag through a shared reference, so it also
		/// tracks reads made locally.
		/// </summary>
		public bool m_isRead;
		public bool m_islocalWon;

		public string m_enemyId;
		public int m_enemyLevel;
		public string m_enemyName;

		public List<TeamLeaderDiedUnit> m_killedUnits;
		public Rewards m_reward;

	    // Attack Message
		public NotificationMsg(AttackMessage attackMsg)
	    {
	    	m_killedUnits = new List<TeamLeaderDiedUnit>();

	        m_id = attackMsg.id;
	        m_replayID = attackMsg.replayId;
	        m_isRead = attackMsg.isRead;
	        m_islocalWon = attackMsg.isWon;
	        m_enemyId = attackMsg.defencerId;
	        m_enemyLevel = attackMsg.defencerLevel;
	        m_enemyName = attackMsg.defencerName;
	        // Killed Troops
	        Dictionary<UnitIDEnum, int> unitCount = new Dictionary<UnitIDEnum, int>();
	        Dictionary<UnitIDEnum, int> unitLevel = new Dictionary<UnitIDEnum, int>();
	        // Counts add up across leaders, while the level keeps the first one seen. Unit 3 with
	        // count 2 at level 5 under one leader and count 4 at level 7 under another becomes one
	        // entry: count 6, level 5.
	        if (attackMsg.lostTeamUnits != null)
	        {
	            for (int i = 0; i < attackMsg.lostTeamUnits.Count; i++)
	            {
	                BattledTeamLeader leader = attackMsg.lostTeamUnits[i];
	                for (int j = 0; j < leader.diedUnits.Count; j++)
	                {
	                    TeamLeaderDiedUnit unit = leader.diedUnits[j];
	                    if (unitCount.ContainsKey((UnitIDEnum)unit.id))
	                    {
	                        unitCount[(UnitIDEnum)unit.id] += unit.count;
	                    }
	                    else
	                    {
	                        unitCount.Add((UnitIDEnum)unit.id, unit.count);
	                    }

	                    if (!unitLevel.ContainsKey((UnitIDEnum)unit.id))
	                    {
	                        unitLevel.Add((UnitIDEnum)unit.id, unit.level);
	                    }
					}
				}
	        }
	        // Builds a new TeamLeaderDiedUnit per id, so the server's died-unit entries are not
	        // modified.
	        foreach (UnitIDEnum unitID in unitCount.Keys)
	        {
	            TeamLeaderDiedUnit unit = new TeamLeaderDiedUnit();
	            unit.id = (int)unitID;
	            unit.count = unitCount[unitID];
	            if (unitLevel.ContainsKey(unitID))
	            {
	                unit.level = unitLevel[unitID];
	            }

	            m_killedUnits.Add(unit);
	        }

	        // Reward
	        m_reward = attackMsg.reward;
	        
			// NPC attack
			if(attackMsg.dynamicNpc != null)
			{
				// For a dynamic NPC defender, these values replace the defender fields read above:
				// its level, an id made of NPC plus the land id, and a localized land name.
				// m_reward may still be null on this path.
				m_enemyLevel = attackMsg.dynamicNpc.level;
	        	m_enemyId = "NPC" + attackMsg.landId;
		        m_enemyName = UtilLocalization.GetDisplayName(attackMsg.landId.ToString());
			}
	    }

	    //Defence
		public NotificationMsg(DefenceMessage defenceMsg)
	    {
	    	m_killedUnits = new List<TeamLeaderDiedUnit>();

	        m_id = defenceMsg.id;
	        m_replayID = defenceMsg.replayId;
	        m_isRead = defenceMsg.isRead;
	        m_islocalWon = defenceMsg.isWon;
	        m_enemyId = defenceMsg.attackerId;
	        m_enemyLevel = defenceMsg.attackerLevel;
	        m_enemyName = defenceMsg.attackerName;
	        // Killed Troops
	        Dictionary<UnitIDEnum, int> unitCount = new Dictionary<UnitIDEnum, int>();
	        Dictionary<UnitIDEnum, int> unitLevel = new Dictionary<UnitIDEnum, int>();
	        if (defenceMsg.killedTeamUnits != null)
	        {
	            for (int i = 0; i < defenceMsg.killedTeamUnits.Count; i++)
	            {
	                BattledTeamLeader leader = defenceMsg.killedTeamUnits[i];
	                for (int j = 0; j < leader.diedUnits.Count; j++)
	                {
	                    TeamLeaderDiedUnit unit = leader.diedUnits[j];
	                    if (unitCount.ContainsKey((UnitIDEnum)unit.id))
	                    {
	                        unitCount[(UnitIDEnum)unit.id] += unit.count;
	                    }
	                    else
	                    {
	                        unitCount.Add((UnitIDEnum)unit.id, unit.count);
	                    }

	                    if (!unitLevel.ContainsKey((UnitIDEnum)unit.id))
	                    {
	                        unitLevel.Add((UnitIDEnum)unit.id, unit.level);
	                    }
	                }
	            }
	        }
	        foreach (UnitIDEnum unitID in unitCount.Keys)
	        {
	            TeamLeaderDiedUnit unit = new TeamLeaderDiedUnit();
	            unit.id = (int)unitID;
	            unit.count = unitCount[unitID];
	            if (unitLevel.ContainsKey(unitID))
	            {
	                unit.level = unitLevel[unitID];
	            }
	            m_killedUnits.Add(unit);
	        }

	        // Reward
	        if (defenceMsg.reward == null)
	        {
	            // Writes into the server object itself so the reward and its resource list are
	            // never null. This lets lost resources be appended below, and readers need no null
	            // check.
	            defenceMsg.reward = new Rewards();
	        }
	        if (defenceMsg.reward.resources == null)
	        {
	            defenceMsg.reward.resources = new List<int>();
	        }
	        m_reward = defenceMsg.reward;
	        
	        // Lost resources come after the reward resources. Reward [a, b] and lost [c, d] become
	        // [a, b, c, d], which ReplayNofitication maps by position to ResourceType 0 to 3.
	        if (defenceMsg.lostResources != null)
	        {
	            for (int i = 0; i < defenceMsg.lostResources.Count; i++)
	            {
	                m_reward.resources.Add(defenceMsg.lostResources[i]);
	            }
	        }
	        
	    }
	}

	public class AllNotificationMsg
	{
	    public List<NotificationMsg> m_attackMsg;
	    public List<NotificationMsg> m_defenseMsg;

	    public AllNotificationMsg()
	    {
	        m_attackMsg = new List<NotificationMsg>();
	        m_defenseMsg = new List<NotificationMsg>();
	    }

	    /// <summary>
	    /// Clears and rebuilds both lists in server order; both message lists in playerdata must be
	    /// non-null.
	    /// </summary>
	    public void LoadByServer(GameServer.Models.Player playerdata)
	    {
	        m_attackMsg.Clear();
	        m_defenseMsg.Clear();

	        for (int i = 0; i < playerdata.attackMessage.Count; i++)
	        {
	            m_attackMsg.Add(new NotificationMsg( playerdata.attackMessage[i]));
	        }
	        for (int i = 0; i < playerdata.defenceMessage.Count; i++)
	        {
	            m_defenseMsg.Add(new NotificationMsg(playerdata.defenceMessage[i]));
	        }
	        
	    }

	    /// <summary>
	    /// Appends one attack message and ignores null. Since NofiticationData reverses the order,
	    /// it shows first after the next refresh.
	    /// </summary>
	    public void AddMsg(AttackMessage attackMessag)
	    {
	        if (attackMessag != null)
	        {
				m_attackMsg.Add(new NotificationMsg(attackMessag));
	        }
	    }
	}
}
