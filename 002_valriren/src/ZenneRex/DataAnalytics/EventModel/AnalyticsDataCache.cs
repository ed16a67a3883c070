using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZenneRex.DataAnalytics.EventModel
{
    /// <summary>
    /// Holds collected events (one JSON record per event) until they are sent. The game's thread
    /// adds records; AnalyticsServiceAgent's thread packs them into packages of at most the
    /// service's data size, sends the first package and removes it from the list that
    /// BuildPackage returns once the service took it. What is left when the agent stops is
    /// saved to the cache file and loaded again at the next start.
    /// </summary>
    public sealed class AnalyticsDataCache
    {
        private static readonly byte RECORD_SEPARATOR = (byte)'\n';

        private readonly object m_lock = new object();
        private readonly List<string> m_records = new List<string>();
        private readonly List<byte[]> m_packages = new List<byte[]>();
        private readonly string m_cacheFilePath;
        private int m_maxDataSize;

        public AnalyticsDataCache(string cacheFilePath)
        {
            m_cacheFilePath = cacheFilePath;
        }

        /// <summary>
        /// The most bytes one package may hold (the service's MaxDataSize).
        /// </summary>
        public void InitPackage(int maxDataSize)
        {
            m_maxDataSize = maxDataSize;
        }

        /// <summary>
        /// Called by the events as they are collected, from any thread.
        /// </summary>
        public void AddRecord(string record)
        {
            lock (m_lock)
            {
                m_records.Add(record);
            }
        }

        /// <summary>
        /// Packs the records added since the last call into new packages at the end of the list,
        /// each a run of records that ends with '\n', and returns the list itself: packages stay
        /// in it until the caller removes them. A record longer than a package is dropped, as no
        /// service would take it.
        /// </summary>
        public List<byte[]> BuildPackage()
        {
            List<string> records;
            lock (m_lock)
            {
                records = new List<string>(m_records);
                m_records.Clear();
            }

            MemoryStream package = new MemoryStream();
            foreach (string record in records)
            {
                byte[] data = Encoding.UTF8.GetBytes(record);
                if (data.Length + 1 > m_maxDataSize)
                {
                    UnityEngine.Debug.LogWarning("[Analytics Data] Record dropped, larger than a package: " + data.Length);
                    continue;
                }
                if (package.Length + data.Length + 1 > m_maxDataSize)
                {
                    m_packages.Add(package.ToArray());
                    package = new MemoryStream();
                }
                package.Write(data, 0, data.Length);
                package.WriteByte(RECORD_SEPARATOR);
            }
            if (package.Length > 0)
            {
                m_packages.Add(package.ToArray());
            }
            return m_packages;
        }

        /// <summary>
        /// Takes back the records saved by SaveToCacheFile, ahead of new ones, and deletes the
        /// file; no file, nothing to load.
        /// </summary>
        public void LoadFromCacheFile()
        {
            if (!File.Exists(m_cacheFilePath))
            {
                return;
            }
            string[] lines = File.ReadAllLines(m_cacheFilePath, Encoding.UTF8);
            File.Delete(m_cacheFilePath);
            lock (m_lock)
            {
                int index = 0;
                foreach (string line in lines)
                {
                    if (line.Length > 0)
                    {
                        m_records.Insert(index++, line);
                    }
                }
            }
        }

        /// <summary>
        /// Writes every record not yet sent, in packages or not, one per line.
        /// </summary>
        public void SaveToCacheFile()
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte[] package in m_packages)
            {
                sb.Append(Encoding.UTF8.GetString(package));
            }
            lock (m_lock)
            {
                foreach (string record in m_records)
                {
                    sb.Append(record).Append('\n');
                }
            }
            if (sb.Length == 0)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(m_cacheFilePath));
            File.WriteAllText(m_cacheFilePath, sb.ToString(), new UTF8Encoding(false));
        }

        public void Clear()
        {
            m_packages.Clear();
            lock (m_lock)
            {
                m_records.Clear();
            }
        }
    }
}
