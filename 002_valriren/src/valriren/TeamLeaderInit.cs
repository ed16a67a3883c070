/*
 * Puts a scene's preset team leaders in front of a player's existing leaders and selections.
 * Leaders marked to be put in on load also go into the first battle slots. Only list order
 * matters; no other state is kept.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class TeamLeaderInit : MonoBehaviour
    {
        public List<TeamLeaderInitData> teamleaderData = new List<TeamLeaderInitData>();

        public void InitPlayer(Player p)
        {
            if (p == null)
            {
                return;
            }
            if (teamleaderData.Count == 0)
            {
                return;
            }
            //这里把队伍加入玩家中
            List<TeamLeader> leaders = new List<TeamLeader>();
            List<TeamLeaderID> leaderIds = new List<TeamLeaderID>();
            // Counts only the leaders that are put in, so they fill battle slots 0, 1, 2… in list
            // order, with no gaps.
            int index = 0;
            for (int i = 0; i < teamleaderData.Count; ++i)
            {
                TeamLeaderInitData leaderInitData = teamleaderData[i];
                TeamLeader leader = leaderInitData.ToTeamLeader();
                leaders.Add(leader);
                leaderIds.Add(leader.teamLeaderID);

                if (leaderInitData.m_putInOnLoad)
                {
                    TeamLeaderInBattle battleData = p.InsertTeamLeaderIntoBattle(index, leader);
                    if (battleData != null)
                    {
                        battleData.Area = leaderInitData.m_putInArea;
                    }
                    index++;
                }
            }
            // Inserting at index 0 puts the preset leaders, in their list order, before any
            // leaders the player already has.
            p.teamLeaders.InsertRange(0, leaders);
            p.selectedTeamLeaders.InsertRange(0, leaderIds);
        }
    }
}
