/*
 * Static lookup of the default formation role for each unit ID, and of the unit IDs immune to
 * control. Both tables are filled once in the static constructor and only read afterwards.
 */
using System.Collections.Generic;

namespace valriren
{
    public static class UnitRoleMap
    {
        /// <summary>
        /// Holds ten UU and ten AU unit IDs, split between Supporter, Attacker and Defender.
        /// </summary>
        private static Dictionary<UnitIDEnum, TeamRole> m_unitRoleToFormationRoleMap;
        private static List<UnitIDEnum> m_controlImmnueUnits;

        static UnitRoleMap()
        {
            m_unitRoleToFormationRoleMap = new Dictionary<UnitIDEnum, TeamRole>();
            // Dictionary.Add throws on a duplicate key. Inside a static constructor that makes
            // every later use of this class throw a TypeInitializationException.
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.UU_Repair, TeamRole.Supporter);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.UU_WallE, TeamRole.Supporter);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.UU_Mitrailleur, TeamRole.Attacker);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.UU_Destroyer, TeamRole.Attacker);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.UU_TrialXmen, TeamRole.Attacker);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.UU_Fighter, TeamRole.Attacker);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.UU_Dissimilar, TeamRole.Defender);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.UU_Chief, TeamRole.Defender);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.UU_Crab, TeamRole.Defender);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.UU_Independence, TeamRole.Defender);

            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.AU_Corruptor, TeamRole.Supporter);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.AU_Tree, TeamRole.Supporter);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.AU_Ghost, TeamRole.Attacker);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.AU_Stalker, TeamRole.Attacker);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.AU_SpaceInvader, TeamRole.Attacker);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.AU_MantaRay, TeamRole.Attacker);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.AU_Interference, TeamRole.Defender);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.AU_Viruse, TeamRole.Defender);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.AU_Devourer, TeamRole.Defender);
            m_unitRoleToFormationRoleMap.Add(UnitIDEnum.AU_Vine, TeamRole.Defender);

            m_controlImmnueUnits = new List<UnitIDEnum>();
            // UU_Independence is the only listed ID.
            m_controlImmnueUnits.Add(UnitIDEnum.UU_Independence);
        }

        public static TeamRole GetDefaultRole(UnitIDEnum unitID)
        {
            // IDs missing from the map fall back to Attacker.
            TeamRole r = TeamRole.Attacker;
            if (m_unitRoleToFormationRoleMap.ContainsKey(unitID))
            {
                r = m_unitRoleToFormationRoleMap[unitID];
            }

            return r;
        }

        public static bool ControlImmnue(UnitIDEnum unitID)
        {
            // True only for IDs listed in m_controlImmnueUnits.
            bool r = m_controlImmnueUnits.Contains(unitID);

            return r;
        }
    }
}
