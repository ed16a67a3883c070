/*
 * Groups the defense unit data of one type and tracks a non-negative count of how many more of
 * them can still be built.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class DefenseBuildingTypeItem
    {
        private List<DefenseUnitData> mData;
        private int mNumber;

        public DefenseBuildingTypeItem()
        {
        }

        public List<DefenseUnitData> Data
        {
            get { return mData; }
        }

        /// <summary>
        /// The list is created even when data is null, so Data is non-null after the first call.
        /// </summary>
        public void Add(DefenseUnitData data)
        {
            if (mData == null)
                mData = new List<DefenseUnitData>();

            if (data != null)
                mData.Add(data);
        }

        public int number
        {
            get { return mNumber; }
        }

        /// <summary>
        /// The running total is clamped at zero, so a large negative change leaves 0.
        /// </summary>
        public void ChangeNumber(int i)
        {
            mNumber += i;
            mNumber = Mathf.Max(0, mNumber);
        }

        /// <summary>
        /// Sums, over buildable entries only, the limit from dm minus the current count, each
        /// floored at zero. A limit of 3 with count 1 adds 2; count 5 adds 0. With no list, the
        /// number keeps its old value.
        /// </summary>
        public void Calc(DefenseManager dm)
        {
            if (mData == null)
                return;

            mNumber = 0;
            for (int i = 0, lenI = mData.Count; i < lenI; i++)
            {
                if (!mData[i].isBuildable)
                    continue;

                mNumber += Mathf.Max(0, dm.GetLimit(mData[i].id) - mData[i].count);
            }
        }
    }
}
