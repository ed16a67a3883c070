/*
 * Helpers that turn units into MonoID arrays for commands and back, plus a fixed colour list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace valriren
{
    public static class CommandUtil
    {

        public static Color[] ColorList = { Color.blue, Color.red, Color.cyan, Color.green, Color.gray };

        public static T[] ToArray<T>(List<T> list)
        {
            if (list != null)
                return list.ToArray();
            else
                return null;
        }

        public static int[] UnitsToIDs(List<Unit> units)
        {
            return UnitsToIDs(ToArray<Unit>((units)));
        }

        /// <summary>
        /// Null or empty input gives null. Null or destroyed entries are skipped, so the result can
        /// be shorter than the input, and an array of only such entries gives an empty array rather
        /// than null.
        /// </summary>
        public static int[] UnitsToIDs(Unit[] units)
        {
            if (units == null || units.Length <= 0)
                return null;

            int l = units.Length;
            List<int> idList = new List<int>();
            for (int i = 0; i < l; i++)
                if (units[i])
                idList.Add((units[i] as PvpSyncBehaviour).MonoID);

            return idList.ToArray();
        }

        /// <summary>
        /// Reverses UnitsToIDs with one entry per ID, null where the looked-up object is not a
        /// Unit; null or empty input gives null.
        /// </summary>
        public static List<Unit> IDsToUnits(int[] ids)
        {
            if (ids == null || ids.Length <= 0)
                return null;

            int l = ids.Length;
            List<Unit> units = new List<Unit>();
            for(int i = 0; i < l; i ++)
                units.Add(UnitManager.GetUnit(ids[i]) as Unit);

            return units;
        }


      
    }
}
