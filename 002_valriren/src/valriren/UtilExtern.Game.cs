using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The helpers of UtilExtern that use the game's classes: grid shapes, production and chunk
    /// lookups.
    /// </summary>
    public static partial class UtilExtern
    {
        /// <summary>
        /// Makes the trigger cover every cell within range cells of its centre (a filled circle).
        /// </summary>
        public static void FillCircle(GridsTrigger gt, int range)
        {
            int count = 0;
            for (int x = -range; x <= range; ++x)
            {
                for (int y = -range; y <= range; ++y)
                {
                    if (x * x + y * y <= range * range)
                    {
                        ++count;
                    }
                }
            }

            gt.range = range;
            gt.cellsx = new int[count];
            gt.cellsy = new int[count];
            int i = 0;
            for (int x = -range; x <= range; ++x)
            {
                for (int y = -range; y <= range; ++y)
                {
                    if (x * x + y * y <= range * range)
                    {
                        gt.cellsx[i] = x;
                        gt.cellsy[i] = y;
                        ++i;
                    }
                }
            }
        }

        /// <summary>
        /// True while the leader has units in production.
        /// </summary>
        public static bool isCreatingUnit(AllTeamLeaderLevelData leaderData, TeamLeaderID teamLeaderId)
        {
            TeamLeader leader = leaderData.GetTeamLeader(teamLeaderId);
            return leader != null && leader.m_creatingUnits != null && leader.m_creatingUnits.Count > 0;
        }

        /// <summary>
        /// The unit tag (a PlayerTag name) of the side whose chunk lies at position: the player of
        /// that race, or Neutral when no player has it.
        /// </summary>
        public static string ChunkTag2UnitTag(WarOfChunkSys wcs, Vector3 position)
        {
            Race race = WarOfChunkSys.convertRace(wcs.checkChunkTag(position));
            if (race != Race.Neutral)
            {
                foreach (Player p in PlayerManager.playerList)
                {
                    if (p.race == race)
                    {
                        return p.playerTagStr;
                    }
                }
            }
            return PlayerTag.Neutral.ToString();
        }
    }
}
