/*
 * Wraps one NotificationMsg for the replay list and records whether the local player attacked. Its
 * properties fall back to zero, false or empty when the message is null. The constructor copies
 * rewards into a dictionary keyed by resource type and casualties into dictionaries keyed by unit
 * id. Read state lives in the shared NotificationMsg, so SetRead here is seen by every holder of
 * that message.
 */
using System.Collections.Generic;
using valriren.GameServer.Models;
using valriren;

namespace valriren
{
	public class ReplayNofitication
	{
		private NotificationMsg m_notificationMsg;
	    public Dictionary<UnitIDEnum, int> m_unitCount;
	    public Dictionary<UnitIDEnum, int> m_unitLevel;
	    public Dictionary<ResourceType, int> m_resourceCount;
	    /// <summary>
	    /// True for attack notifications; it selects the title strings and takes part in AttackWin.
	    /// </summary>
	    private bool m_localAttack;

	    public ReplayNofitication(NotificationMsg notif ,bool localAttack)
	    {
	        m_localAttack = localAttack;
	        m_notificationMsg = notif;
	        m_unitCount      = new Dictionary<UnitIDEnum, int>();
	        m_unitLevel      = new Dictionary<UnitIDEnum, int>();
	        m_resourceCount  = new Dictionary<ResourceType, int>();

	        // Amounts are keyed by their list position cast to ResourceType, so the list order
	        // must follow that enum. Each index is used once, so Add never hits a duplicate key.
	        if (notif.m_reward != null && notif.m_reward.resources != null)
	        {
	            for (int i = 0; i < notif.m_reward.resources.Count; i++)
	            {
	                m_resourceCount.Add((ResourceType)i, notif.m_reward.resources[i]);
	            }
	        }
	        
	        if (notif.m_killedUnits != null)
	        {
	            for (int i = 0; i < notif.m_killedUnits.Count; i++)
	            {
	                //UnitID
	                TeamLeaderDiedUnit unit = notif.m_killedUnits[i];
	                // Id 0 is skipped, and only the first entry per id is kept. For lists built by
	                // NotificationMsg, no id repeats.
	                if (unit.id != 0 && !m_unitCount.ContainsKey((UnitIDEnum)unit.id))
	                {
	                    m_unitCount.Add((UnitIDEnum)unit.id, unit.count);
	                }
	                if (unit.id != 0 && !m_unitLevel.ContainsKey((UnitIDEnum)unit.id))
	                {
	                    m_unitLevel.Add((UnitIDEnum)unit.id, unit.level);
	                }
	            }
	        }
	    }

	    public int				MsgID			{ get{ 	int s = 0; 		if(m_notificationMsg != null) 	s = m_notificationMsg.m_id; 		return s; } }
		public int				CupCount		{ get{ 	int s = 0; 		if(m_notificationMsg != null && m_notificationMsg.m_reward != null) s = m_notificationMsg.m_reward.medal; 		return s; } }
		public string			ReplayID		{ get{ 	string s = string.Empty; 		if(m_notificationMsg != null) 	s = m_notificationMsg.m_replayID; 		return s; } }
		public int				EnemyLevel		{ get{ 	int s = 0; 		if(m_notificationMsg != null) 	s = m_notificationMsg.m_enemyLevel; 		return s; } }
		public string			EnemyName		{ get{ 	string s = string.Empty; 		if(m_notificationMsg != null) 	s = m_notificationMsg.m_enemyName; 		return s; } }
		public bool				HasReplay		{ get{ return !string.IsNullOrEmpty(ReplayID);	} }
		/// <summary>
		/// Picks one of four localized formats by side and outcome, fills in the enemy name and
		/// appends the enemy id in brackets; an id NPC12 adds [NPC12]. An empty enemy name gives an
		/// empty string and logs an error.
		/// </summary>
		public string			MsgTitle		{ get{
				string s = string.Empty; 
				if(m_notificationMsg != null && !string.IsNullOrEmpty(m_notificationMsg.m_enemyName))
				{
					string attackWinText 	= string.Format(UtilLocalization.GetDisplayName("MyVictoryNews"),m_notificationMsg.m_enemyName) 	+ "[" + m_notificationMsg.m_enemyId + "]";
					string attackLoseText	= string.Format(UtilLocalization.GetDisplayName("MyFailureNews"),m_notificationMsg.m_enemyName) + "[" + m_notificationMsg.m_enemyId + "]";
					string defendWinText	= string.Format(UtilLocalization.GetDisplayName("VictoryNews"),m_notificationMsg.m_enemyName) 		+ "[" + m_notificationMsg.m_enemyId + "]";
					string defendLoseText	= string.Format(UtilLocalization.GetDisplayName("FailureNews"),m_notificationMsg.m_enemyName) 	+ "[" + m_notificationMsg.m_enemyId + "]";
					if(m_localAttack)
					{
						s = m_notificationMsg.m_islocalWon ? attackWinText : attackLoseText;
					}
					else
					{
						s = m_notificationMsg.m_islocalWon ? defendWinText : defendLoseText;
					}
				}
				else
				{
					UniLog.LogError("m_notificationMsg != null: " + (m_notificationMsg != null) + "  m_enemyName: " + (!string.IsNullOrEmpty(m_notificationMsg.m_enemyName)));
				}
				return s; 
			} 
		}
		public bool				LocalWin		{ get{ bool s = false; 		if(m_notificationMsg != null) 	s = m_notificationMsg.m_islocalWon ; 		return s; } }
		/// <summary>
		/// True when the attacking side won: the local player attacked and won, or defended and
		/// lost.
		/// </summary>
		public bool				AttackWin		{ get{ bool s = false; 		if(m_notificationMsg != null) 	s = m_localAttack == m_notificationMsg.m_islocalWon; 		return s; } }
		public int				RewardDiamond	{ get{ int s = 0; 		if(m_notificationMsg != null && m_notificationMsg.m_reward != null) 	s = m_notificationMsg.m_reward.diamond; 		return s; } }
		public bool				HasRead			{ get{ bool s = false; 		if(m_notificationMsg != null) 	s = m_notificationMsg.m_isRead; 		return s; } }

		/// <summary>
		/// Marks the shared message read, so UnReadCount and any other wrapper over the same
		/// message see it.
		/// </summary>
		public void SetRead()
		{
			if(m_notificationMsg != null)
			{
				m_notificationMsg.m_isRead = true;
			}
		}

		/// <summary>
		/// Debug text; the dictionaries appear only as their counts.
		/// </summary>
		public override string ToString ()
		{
		    return string.Format("m_unitCount: {0}  m_unitLevel: {1}  m_resourceCount: {2}" +
		        "MsgTitle: {3} CupCount: {4} EnemyLevel: {5}  EnemyName: {6}  LocalWin: {7}  RewardDiamond:  {8}  HasRead: {9}",
		        m_unitCount.Count, m_unitLevel.Count, m_resourceCount.Count, 
		        MsgTitle, CupCount, EnemyLevel, EnemyName, LocalWin, RewardDiamond, HasRead);
		}
	}
}
