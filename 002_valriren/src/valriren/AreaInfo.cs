/*
 * Groups one area's id, its main and branch levels in integer-keyed maps, and the ids of its small
 * lands.
 */
namespace valriren
{
    using valriren.GameServer.Models;
    using System.Collections.Generic;
    using UnityEngine;

    public class AreaInfo
    {
        public int id;
        public Dictionary<int, LevelInfo> main = new Dictionary<int, LevelInfo>();
        public Dictionary<int, LevelInfo> branch = new Dictionary<int, LevelInfo>();
        public List<int> small = new List<int>();
    }
}
