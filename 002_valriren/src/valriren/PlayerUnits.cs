/*
 * Builds, once and lazily, the list of UnitIDEnum member names that start with "UU_", leaving out
 * the three names in mIgnorUnits. The list is reached through Instance and read either by index,
 * by count or as an array copy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace valriren
{
    public class PlayerUnits
    {
        private List<string> mItems;
        /// <summary>
        /// Unit names that match the "UU_" prefix but are kept out of the list.
        /// </summary>
        private List<string> mIgnorUnits = new List<string>() { UnitIDEnum.UU_Hive.ToString(), UnitIDEnum.UU_HiveAircraft.ToString(), UnitIDEnum.UU_ChiefAircraft.ToString() };
        private static PlayerUnits mInstance;
        public PlayerUnits()
        {
        }

        public string ItemAtIndex(int index)
        {
            // Out-of-range indexes give the name of UnitIDEnum.None instead of throwing.
            if (index < 0 || index >= Count)
            {
                return UnitIDEnum.None.ToString();
            }
            return mItems[index];
        }

        public int Count
        {
            get { return mItems.Count; }
        }

        public string[] Items
        {
            get { return mItems.ToArray(); }
        }

        private void Init()
        {
            if (mItems == null)
            {
                mItems = new List<string>();

                string[] temArr = Enum.GetNames(typeof(UnitIDEnum));
                foreach (string temStr in temArr)
                {
                    if (temStr.StartsWith("UU_") && !mIgnorUnits.Contains(temStr))
                        mItems.Add(temStr);
                }
            }
        }

        public static PlayerUnits Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new PlayerUnits();
                    mInstance.Init();
                }
                return mInstance;
            }
        }
    }
}
