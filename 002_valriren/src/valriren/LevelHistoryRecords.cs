/*
 * Stores level history records, keyed by level id string, in one local JSON file. Init loads the
 * file and registers with the data manager; until Reload runs, GetRecord and SetRecord throw. Save
 * writes the whole dictionary as UTF-8 JSON, and Clear empties it and deletes the file.
 */
namespace valriren
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using ZenneRex.DataManager;
    using ZenneRex.EasyJson;

    public class LevelHistoryRecords : IDataOwner
    {
        private static readonly string __HISTORY_RECORD_FILE_NAME = "LevelHistoryRecord.dat";
        private Dictionary<string, LevelHistoryRecord> _recordDict;

        public void Clear()
        {
            // Before records are loaded, nothing happens, and the file is left alone too.
            if (this._recordDict != null)
            {
                this._recordDict.Clear();
                DataManager.DeleteLocalFile(__HISTORY_RECORD_FILE_NAME);
            }
        }

        public LevelHistoryRecord GetRecord(string levelId)
        {
            if (this._recordDict == null)
            {
                throw new InvalidOperationException("Fail to initialize level history records");
            }
            LevelHistoryRecord local = null;
            // Returns null for an unknown level id.
            this._recordDict.TryGetValue(levelId, out local);
            return local;
        }

        public void Init()
        {
            this.Reload();
            DataManager.Register(this);
        }

        public void Reload()
        {
            this._recordDict = LocalDataReader.ReadJson<Dictionary<string, LevelHistoryRecord>>(__HISTORY_RECORD_FILE_NAME, Encoding.UTF8, true);
            // A null read result starts an empty dictionary, so later calls do not throw.
            if (this._recordDict == null)
            {
                this._recordDict = new Dictionary<string, LevelHistoryRecord>();
            }
        }

        public void Save()
        {
            if (this._recordDict != null)
            {
                using (DataWriter writer = new LocalDataWriter(true))
                {
                    writer.OpenStream(__HISTORY_RECORD_FILE_NAME, true);
                    string text = EasyJson.ToJson(this._recordDict);
                    writer.WriteText(text, Encoding.UTF8);
                }
            }
        }

        public void SetRecord(string levelId, LevelHistoryRecord record)
        {
            if (this._recordDict == null)
            {
                throw new InvalidOperationException("Fail to initialize level history records");
            }
            // Replaces any record already stored for the id; nothing is written to disk until
            // Save.
            this._recordDict[levelId] = record;
        }
    }
}
