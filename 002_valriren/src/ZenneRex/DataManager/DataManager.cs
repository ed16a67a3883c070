/*
 * Manages the app's saved data from static state: three folders under Unity's persistent data path
 * (data, temporary, resources), which the static constructor creates on first use, and a list of
 * registered owners. Save, Reload and Clear are passed to every registered owner in registration
 * order. SetDataProfile moves the data folder to a named subfolder, and the local readers and
 * writers read LocalDataPath each time they open a stream. So a profile must be chosen before any
 * of its files are opened. A last-modified time is kept in PlayerPrefs, and local writes refresh
 * it.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

namespace ZenneRex.DataManager
{
    public static class DataManager
    {
        private static readonly string _LOCAL_DATA_LAST_MODIFIED_TIME_KEY = "ZenneRex.DataManager.LocalDataLastModifiedTime";
        /// <summary>
        /// Has no fraction of a second and no time zone, so a stored time reads back to the second
        /// and with an unspecified kind.
        /// </summary>
        private static readonly string _DATETIME_FMT = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Stays the same when the profile changes, so profile names always resolve against the
        /// base folder and never against the current profile.
        /// </summary>
        private static string _localDataPathRoot;

        /// <summary>
        /// List.Add allows duplicates, so an owner registered twice is called twice.
        /// </summary>
        private static IList<IDataOwner> _ownerList;

        static DataManager()
        {
            // LocalDataPath starts at the root, and SetDataProfile can narrow it later. Every path
            // ends in "/", so callers append plain names.
            LocalDataPath = _localDataPathRoot = Application.persistentDataPath + "/ZenneRex/DataManager/Data/";
            TemporaryDataPath = Application.persistentDataPath + "/ZenneRex/DataManager/Temp/";
            ResourceDataPath = Application.persistentDataPath + "/ZenneRex/DataManager/Resources/";

            if (!Directory.Exists(LocalDataPath))
            {
                Directory.CreateDirectory(LocalDataPath);
            }
            if (!Directory.Exists(TemporaryDataPath))
            {
                Directory.CreateDirectory(TemporaryDataPath);
            }
            if (!Directory.Exists(ResourceDataPath))
            {
                Directory.CreateDirectory(ResourceDataPath);
            }

            _ownerList = new List<IDataOwner>();
        }

        public static string LocalDataPath { get; private set; }
        public static string ResourceDataPath { get; private set; }
        public static string TemporaryDataPath { get; private set; }
        public static DateTime LocalDataLastModifiedTime
        {
            get
            {
                string dateTimeString = PlayerPrefs.GetString(_LOCAL_DATA_LAST_MODIFIED_TIME_KEY);

                // A missing or empty key falls back to the data folder's last write time in UTC.
                // This gives a usable time for installs that never stored the key.
                if (string.IsNullOrEmpty(dateTimeString))
                {
                    var dirInfo = new DirectoryInfo(LocalDataPath);
                    return dirInfo.LastWriteTimeUtc; //no key, continue to continue user already intalled a game
                }
                else
                {
                    DateTime dt;
                    try
                    {
                        dt = DateTime.ParseExact(dateTimeString, _DATETIME_FMT, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        // Any stored text that fails to parse yields DateTime.MinValue, so a
                        // corrupt value compares as the oldest possible time.
                        dt = DateTime.MinValue;
                    }

                    return dt;
                }
            }

            set
            {
                // The value is stored as given, with no conversion. LocalDataWriter passes
                // DateTime.UtcNow.
                string dateTimeString = value.ToString(_DATETIME_FMT, CultureInfo.InvariantCulture);
                PlayerPrefs.SetString(_LOCAL_DATA_LAST_MODIFIED_TIME_KEY, dateTimeString);
                PlayerPrefs.Save();
            }
        }
        public static void SetDataProfile(string name)
        {
            // For example, name "p1" sets LocalDataPath to the root plus "p1/". Later local reads,
            // writes and deletes resolve there.
            LocalDataPath = _localDataPathRoot + name + "/";
            if (!Directory.Exists(LocalDataPath))
            {
                Directory.CreateDirectory(LocalDataPath);
            }
        }

        public static bool DataProfileExists(string name)
        {
            // Only checks for the folder and leaves the current profile unchanged.
            return Directory.Exists(_localDataPathRoot + name);
        }

        public static void RenameDataProfile(string oldName, string newName)
        {
            // Every failure is swallowed, such as a missing source or an existing target, so the
            // caller cannot tell whether the move happened. LocalDataPath is not updated, even
            // when the renamed profile is the current one.
            try
            {
                string oldPath = _localDataPathRoot + oldName;
                string newPath = _localDataPathRoot + newName;
                Directory.Move(oldPath, newPath);
            }
            catch (Exception)
            {
            }
        }

        public static void Register(IDataOwner owner)
        {
            _ownerList.Add(owner);
        }

        public static void Unregister(IDataOwner owner)
        {
            _ownerList.Remove(owner);
        }

        public static void Save()
        {
            // If an owner registers or unregisters during this loop, List's enumerator throws
            // InvalidOperationException.
            foreach (var owner in _ownerList)
            {
                owner.Save();
            }
        }

        public static void Reload()
        {
            foreach (var owner in _ownerList)
            {
                owner.Reload();
            }
        }

        public static void Clear()
        {
            foreach (var owner in _ownerList)
            {
                owner.Clear();
            }
        }

        public static void DeleteAllLocalFile()
        {
            // Works on the current profile's folder, not the root. Files are removed recursively
            // and the folders themselves remain.
            _deleteAllFiles(new DirectoryInfo(LocalDataPath));
        }

        public static void DeleteLocalFile(string name)
        {
            // The name is relative to the current profile, and a missing file is a no-op.
            string file = LocalDataPath+name;
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Depth-first: it deletes this folder's files, then recurses into each subfolder.
        /// </summary>
        static void _deleteAllFiles(DirectoryInfo di)
        {
            foreach (var file in di.GetFiles())
            {
                file.Delete();
            }

            foreach (var dir in di.GetDirectories())
            {
                _deleteAllFiles(dir);
            }
        }
    }
}
