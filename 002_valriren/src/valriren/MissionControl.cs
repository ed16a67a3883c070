/*
 * Collects every BaseMission under this object at Start into two sorted lists, success and fail,
 * each keyed by the mission's group. IsComplete and IsFail run the same check over one of those
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    public class MissionControl : MonoBehaviour
    {
        SortedList<int, List<BaseMission>> sucMissions = new SortedList<int, List<BaseMission>>();
        SortedList<int, List<BaseMission>> failMissions = new SortedList<int, List<BaseMission>>();

        void Start()
        {
            BaseMission[] missions = gameObject.GetComponentsInChildren<BaseMission>();
            foreach (BaseMission m in missions)
            {
                if (null == m)
                {
                    continue;
                }
                if (m.AsFail)
                {
                    add(m, ref failMissions);
                }
                else
                {
                    add(m, ref sucMissions);
                }
            }
        }

        /// <summary>
        /// The list for a group is created by its first mission and reused for the rest.
        /// </summary>
        void add(BaseMission m, ref SortedList<int, List<BaseMission>> list)
        {
            if (!list.ContainsKey(m.group))
            {
                list.Add(m.group, new List<BaseMission>());
            }
            list[m.group].Add(m);
        }

        void Update()
        {
        }

        bool check(SortedList<int, List<BaseMission>> list)
        {
            // Only groups that hold missions take part. Within a group, result turns false at the
            // first unfinished mission, and destroyed missions fail the m test and are skipped.
            // With no non-empty group, the result is false.
            bool result = false;
            foreach (KeyValuePair<int, List<BaseMission>> pair in list)
            {
                List<BaseMission> missions = pair.Value;
                if (missions.Count > 0)
                {
                    result = true;
                    foreach (BaseMission m in missions)
                    {
                        if (m && !m.IsComplete())
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        public bool IsComplete()
        {
            return check(sucMissions);
        }

        public bool IsFail()
        {
            return check(failMissions);
        }
    }
}
