/*
 * Holds the replay wrappers for attack and defence notifications, rebuilt on demand from GameMgr's
 * notification messages.
 */
using System.Collections.Generic;
using valriren.GameServer.Models;
using valriren;

namespace valriren
{
	public class NofiticationData
	{
	    public List<ReplayNofitication> m_defenceReplays;
	    public List<ReplayNofitication> m_attackReplays;

	    public NofiticationData()
	    {
	        m_defenceReplays = new List<ReplayNofitication>();
	        m_attackReplays = new List<ReplayNofitication>();
	    }

	    /// <summary>
	    /// Counts only unread defence replays; attack replays never add to this count.
	    /// </summary>
	    public int UnReadCount
	    {
	        get 
			{
				int count = 0;
		        for (int i = 0; i < m_defenceReplays.Count; i++)
		        {
		            if (!m_defenceReplays[i].HasRead)
		            {
		                count++;
		            }
		        }
		        return count; 
	    	}
		}

	    /// <summary>
	    /// Both lists are rebuilt from scratch, and null entries are skipped. Inserting at index 0
	    /// reverses the source order, so GameMgr's last message comes first. The wrappers share the
	    /// source message objects, so marking one read also updates GameMgr's copy.
	    /// </summary>
	    public void RefreshData()
	    {
	        m_defenceReplays.Clear();
	        m_attackReplays.Clear();

	        for (int i = 0; i < GameMgr.Data.notificationMsg.m_attackMsg.Count; i++)
	        {
	            if (GameMgr.Data.notificationMsg.m_attackMsg[i] != null)
	            {
	                m_attackReplays.Insert(0, new ReplayNofitication(GameMgr.Data.notificationMsg.m_attackMsg[i], true));
	            }
	        }

	        for (int i = 0; i < GameMgr.Data.notificationMsg.m_defenseMsg.Count; i++)
	        {
	            if (GameMgr.Data.notificationMsg.m_defenseMsg[i] != null)
	            {
	                m_defenceReplays.Insert(0, new ReplayNofitication(GameMgr.Data.notificationMsg.m_defenseMsg[i], false));
	            }
	        }
	    }
	}
}
