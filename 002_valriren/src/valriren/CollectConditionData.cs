/*
 * Serializable rule that decides when a smelter may be collected: by stored amount, by fraction of
 * capacity, or by time since the last collect.
 */
using UnityEngine;
using System;

namespace valriren
{
    [Serializable]
    public class CollectConditionData
    {
        public CollectCondition conditionType;
        public float time = 60;
        public float storagePercent = 0.05f;
        public float storage = 100;

        public CollectConditionData() { }

        public bool CheckCollectCondition(ResourceBuilding rb)
        {
            // Buildings that are not smelters never pass.
            if (rb == null || !rb.isSmelter)
            {
                return false;
            }

            switch (conditionType)
            {
                case CollectCondition.Storage: return rb.currentResStorage > storage;
                // With the default 0.05 and maxResStorage 2000, more than 100 must be stored.
                case CollectCondition.StoragePercent: return rb.currentResStorage > rb.maxResStorage * storagePercent;
                case CollectCondition.Time: return rb.timeSincePreCollectTime > time;
            }
            return false;
        }
    }
}
