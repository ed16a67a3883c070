/*
 * Serializable snapshot of a base's buildings, ruins and teams. Each entry is copied one by one
 * into its cached counterpart type.
 */
using System.Collections.Generic;
using valriren.GameServer.Models;

namespace valriren
{
    [System.Serializable]
    public class CachedSceneData
    {
        public List<CachedBuilding> buildings;
        public List<CachedRuinInfo> ruins;

        public List<OutpostTeam> teams;


        public CachedSceneData()
        {
        }

        /// <summary>
        /// A null base only logs an error and leaves all three lists null. Each list also stays
        /// null when the base's matching list is null, while an empty source list gives an empty
        /// list.
        /// </summary>
        public CachedSceneData(Base b)
        {
            if (b == null)
            {
                UniLog.LogError("You are trying to init scene with NULL @type[valriren.GameServer.Models.Base]");
                return;
            }

            if (b.buildings != null)
            {
                if (buildings == null)
                    buildings = new List<CachedBuilding>();

                for (int i = 0, lenI = b.buildings.Count; i < lenI; i++)
                {
                    var cb = new CachedBuilding(b.buildings[i]);
                    buildings.Add(cb);
                }
            }

            if (b.ruins != null)
            {
                if (ruins == null)
                    ruins = new List<CachedRuinInfo>();

                for (int i = 0, lenI = b.ruins.Count; i < lenI; i++)
                {
                    ruins.Add(new CachedRuinInfo(b.ruins[i]));
                }
            }

            if (b.teams != null)
            {
                if (teams == null)
                    teams = new List<OutpostTeam>();

                for (int i = 0, lenI = b.teams.Count; i < lenI; i++)
                    teams.Add(new OutpostTeam(b.teams[i]));
            }
        }
    }
}
