/*
 * Keeps a static log of unit events and counts entries in it. While a StatisticManager exists,
 * each unit event from UnitManager.OnUnitEventCallback is appended to the log. The static query
 * methods count logged events of one kind whose id or tag matches a key. Awake creates the list,
 * and OnDestroy releases it, after which the queries return 0. The two notification handlers only
 * log.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace valriren
{
    public class StatisticManager : MonoBehaviour
    {
        private static List<StatisticItem> sList = null;

        private void Awake()
        {
            UniLog.Log("StatisticManager awake.");
            StatisticManager.sList = new List<StatisticItem>();

            UnitManager.OnUnitEventCallback += OnUnitEvent;
            // Two handlers are registered for the same notification name. A single RemoveObserver
            // call in OnDestroy removes that name.
            Notify.NotificationCenter.AddObserver(this, "OnUnitPortal", "onNotify");
            Notify.NotificationCenter.AddObserver(this, "OnUnitPortal", "onNotify2");
        }

        private void OnDestroy()
        {
            UniLog.Log("StatisticManager OnDestroy.");
            Notify.NotificationCenter.RemoveObserver(this, "OnUnitPortal");
            UnitManager.OnUnitEventCallback -= OnUnitEvent;
            // Releasing the list makes getByKey return 0 instead of counting stale events.
            StatisticManager.sList = null;
        }
        private void onNotify(Notify.Notification notify)
        {
            UniLog.Log("StatisticManager onNotify  " + notify.name + ", " + notify.sender + ", " + notify.data);
        }
        private void onNotify2(Notify.Notification notify)
        {
            UniLog.Log("StatisticManager onNotify2  " + notify.name + ", " + notify.sender + ", " + notify.data);
        }

        /// <summary>
        /// Stores only the event kind and the sender's tag and id.
        /// </summary>
        private void OnUnitEvent(UnitEventInfo info)
        {
            StatisticItem p = new StatisticItem();
            p.e = info.unitEvent;
            p.tag = info.sender.Tag;
            p.id = info.sender.id;
             
            StatisticManager.sList.Add(p);
            
        }

        /// <summary>
        /// 根据id或tag统计
        /// </summary>
        /// <param name="e"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static int getByKey(UnitEvent e, string key)
        {
            // An empty key, or a log that does not exist, counts as 0.
            if (string.IsNullOrEmpty(key))
                return 0;

            if (StatisticManager.sList == null)
                return 0;

            int count = 0;
            foreach (StatisticItem item in sList)
            {
                if (item.e != e)
                    continue;

                // An item whose id and tag both equal the key is still counted only once.
                if (key.Equals(item.id))
                    count++;
                else if (key.Equals(item.tag))
                    count++;
            }

            return count;
        }

        /// <summary>
        /// 根据id或tag统计
        /// </summary>
        /// <param name="e"></param>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static int getByKeys(UnitEvent e, List<string> keys)
        {
            // Adds the count for each key separately, so a key repeated in the list is counted
            // twice.
            int count = 0;
            foreach (string key in keys)
                count += getByKey(e, key);

            return count;
        }

    }
}
