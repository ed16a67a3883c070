/*
 * Serializable setup data for a team leader; ToTeamLeader turns it into a TeamLeader, evens out
 * each member's counts and starts the leader at its maximum level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace valriren {
	[Serializable]
	public class TeamLeaderInitData {
		public TeamLeaderID id;
		public bool m_putInOnLoad;
		public UI_TeamPutInArea m_putInArea;
		public List<TeamMemberInfo> members = new List<TeamMemberInfo>();

		public TeamLeaderInitData(){}

		public TeamLeader ToTeamLeader()
		{
			TeamLeader leader = new TeamLeader(id, true);
			leader.members = members;
			leader.icon = id.ToString();
			int numOfMembers = 0;
			for(int i = 0, imax = members.Count; i < imax; i++)
			{
				var member = members[i];
				// Raises initNumber to at least currentNumber, then sets currentNumber to match;
				// for example, init 3 and current 5 both become 5.
				member.initNumber = Mathf.Max(member.initNumber, member.currentNumber);
				member.currentNumber = member.initNumber;
				numOfMembers += member.initPopulation;
			}
			leader.Level = leader.MaxLevel;
			leader.m_population = 12;
			return leader;
		}
	}
}
