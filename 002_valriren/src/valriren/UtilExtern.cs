using System.Text;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Helpers for transforms and components (finding children by name, copying transforms,
    /// sorting by depth) and the game's grid, production and chunk lookups.
    /// </summary>
    public static class UtilExtern
    {
        /// <summary>
        /// The component T on the first object named name among go and its children (at any depth);
        /// inactive ones only when includeInactive. Null when there is none.
        /// </summary>
        public static T GetComponentInChildrenByName<T>(GameObject go, string name, bool includeInactive = false) where T : Component
        {
            T[] components = go.GetComponentsInChildren<T>(includeInactive);
            for (int i = 0; i < components.Length; ++i)
            {
                if (components[i].gameObject.name == name)
                {
                    return components[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The path of t from its root, e.g. "UI Root/Camera/Panel"; without the root when
        /// includeRoot is false.
        /// </summary>
        public static string GetFullName(this Transform t, bool includeRoot = true)
        {
            StringBuilder sb = new StringBuilder(t.name);
            Transform parent = t.parent;
            while (parent != null && (includeRoot || parent.parent != null))
            {
                sb.Insert(0, '/').Insert(0, parent.name);
                parent = parent.parent;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Puts target where source is: the same parent, local position, rotation and scale.
        /// </summary>
        public static void Clone(Transform target, Transform source)
        {
            target.parent = source.parent;
            target.localPosition = source.localPosition;
            target.localRotation = source.localRotation;
            target.localScale = source.localScale;
        }

        /// <summary>
        /// The sprite order of something standing at position: the lower on the map, the nearer,
        /// so the higher the order.
        /// </summary>
        public static int CalculateSortingOrder(Vector3 position)
        {
            return -Mathf.RoundToInt(position.y);
        }

        public static int CalculateSortingOrder(Transform t)
        {
            return CalculateSortingOrder(t.position);
        }

        /// <summary>
        /// Makes the trigger cover every cell within range cells of its centre (a filled circle).
        /// </summary>
        public static void FillCircle(GridsTrigger gt, int range)
        {
            var xs = new System.Collections.Generic.List<int>();
            var ys = new System.Collections.Generic.List<int>();
            for (int x = -range; x <= range; ++x)
            {
                for (int y = -range; y <= range; ++y)
                {
                    if (x * x + y * y <= range * range)
                    {
                        xs.Add(x);
                        ys.Add(y);
                    }
                }
            }

            gt.range = range;
            gt.cellsx = xs.ToArray();
            gt.cellsy = ys.ToArray();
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
