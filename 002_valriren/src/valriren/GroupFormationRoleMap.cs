/*
 * Maps a unit's team role to a formation slot and sorts formation members. GetFormationRole turns
 * a TeamRole into a GroupFormationRole, and GroupFormationOrder pairs a member GameObject with
 * that role and a reference distance. GroupRoleComp is an IComparer that sorts such orders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace valriren
{
    public static class GroupFormationRoleMap
    {
		// Default Formation Strategy
		private static Dictionary<TeamRole,GroupFormationRole> 		m_unitRoleToFormationRoleMap= new Dictionary<TeamRole, GroupFormationRole>();
		/// <summary>
		/// Filled once by the static constructor: Attacker goes to Mid, Defender to Front and
		/// Supporter to Back.
		/// </summary>
		static GroupFormationRoleMap()
		{
            m_unitRoleToFormationRoleMap.Add(TeamRole.Attacker, GroupFormationRole.Mid);
            m_unitRoleToFormationRoleMap.Add(TeamRole.Defender, GroupFormationRole.Front);
			m_unitRoleToFormationRoleMap.Add(TeamRole.Supporter, GroupFormationRole.Back);
		}



		public static GroupFormationRole GetFormationRole(TeamRole teamRole)
		{
			// Any TeamRole value missing from the map falls back to Mid.
			GroupFormationRole result = GroupFormationRole.Mid;
			
			if(m_unitRoleToFormationRoleMap.ContainsKey(teamRole))
			{
				result = m_unitRoleToFormationRoleMap[teamRole];
			}
			
			return result;
		}

    }
	
	
    public class GroupFormationOrder
    {
        public GameObject m_memberGO;
        public float m_referenceDistance;
        public GroupFormationRole m_role;

        public GroupFormationOrder(GameObject memberGO, float distance, GroupFormationRole role)
        {
            m_memberGO = memberGO;
            m_referenceDistance = distance;
            m_role = role;
        }
    }

	/// <summary>
    /// Orders by formation role first, then by reference distance.
	/// </summary>
    public class GroupRoleComp : IComparer<GroupFormationOrder>
    {
        public GroupRoleComp() { 
        }

        public int Compare(GroupFormationOrder x, GroupFormationOrder y)
        {
            int sign = 0;

            // Roles compare by the enum's numeric value. For equal roles the smaller distance
            // sorts first, so 2.5 comes before 4.0, and equal distances (or a NaN) return 0.
            if (x.m_role < y.m_role)
            {
                sign = -1;
            }
            else if (x.m_role > y.m_role)
            {
                sign = 1;
            }
            else
            {
                if (x.m_referenceDistance < y.m_referenceDistance)
                {
                    sign = -1;
                }
                else if (x.m_referenceDistance > y.m_referenceDistance)
                {
                    sign = 1;
                }
            }

            return sign;
        }

    }

}
