using System;
using System.IO;
using UnityEngine;

namespace ZenneRex.DataAnalytics.EventModel
{
    /// <summary>
    /// What every collected event shares: the level from which events are collected, the session
    /// and user they belong to, and the cache that holds them until AnalyticsServiceAgent sends
    /// them.
    /// </summary>
    public sealed class AnalyticsContext
    {
        public static readonly string CACHE_FILE_NAME = "ZenneRex/DataAnalytics/AnalyticsData.cache";

        private static AnalyticsContext __Instance;

        /// <summary>
        /// Made on first use, which must be on the main thread: the cache file lies in
        /// Application.persistentDataPath.
        /// </summary>
        public static AnalyticsContext Instance
        {
            get
            {
                if (__Instance == null)
                {
                    __Instance = new AnalyticsContext();
                }
                return __Instance;
            }
        }

        private AnalyticsContext()
        {
            EventLevel = AnalyticsEventLevel.None;
            SessionId = Guid.NewGuid().ToString();
            UserId = string.Empty;
            DataCache = new AnalyticsDataCache(Path.Combine(Application.persistentDataPath, CACHE_FILE_NAME));
        }

        /// <summary>
        /// Events below this level are not collected; None collects nothing.
        /// </summary>
        public AnalyticsEventLevel EventLevel { get; set; }

        /// <summary>
        /// A new id each time the game starts.
        /// </summary>
        public string SessionId { get; private set; }

        /// <summary>
        /// The signed-in player; empty before sign-in.
        /// </summary>
        public string UserId { get; set; }

        public AnalyticsDataCache DataCache { get; private set; }

        public bool IsCollected(AnalyticsEventLevel level)
        {
            return EventLevel != AnalyticsEventLevel.None && level >= EventLevel;
        }
    }
}
