/*
 * Holds serializable sandbox settings. players and playerSpawnPoint are read by
 * currentPlayerIndex, and the unit and skill ids fill the sandbox button lists.
 */
using System;

namespace valriren
{
    [Serializable]
    public class SandBoxData
    {
        //玩家
        public int currentPlayerIndex = 0;

        public UnitIDEnum[] availableUnits;
        public SkillIDEnum[] availableSkills;
        public Player[] players;
        public SpawnUnitComponent[] playerSpawnPoint;

        public SandBoxData()
        {
        }

        /// <summary>
        /// Returns null when no spawn points exist or the index is out of range, and CreateUnit
        /// then spawns nothing.
        /// </summary>
        public SpawnUnitComponent currentSpawnPoint
        {
            get
            {
                if (playerSpawnPoint != null 
                    && (currentPlayerIndex >= 0 && currentPlayerIndex < playerSpawnPoint.Length))
                {
                    return playerSpawnPoint[currentPlayerIndex];
                }
                return null;
            }
        }
    }
}
