using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The battle's debug overlay, switched by the console's "debuginfo" command: while enabled it
    /// lists the logic time, the unit count and each side's units and buildings.
    /// </summary>
    public class DebugInfo : LevelSingleton<DebugInfo>
    {
        public bool enableDebugInfo;

        public DebugInfo()
        {
            NeedSync = false;
        }

        void OnGUI()
        {
            if (!enableDebugInfo)
            {
                return;
            }
            GUILayout.Label("PvpTime: " + PvpTime.time.ToString("F2"));
            GUILayout.Label("Units: " + (UnitManager.allUnits != null ? UnitManager.allUnits.Count : 0));
            if (PlayerManager.playerList == null)
            {
                return;
            }
            foreach (Player p in PlayerManager.playerList)
            {
                GUILayout.Label(p.playerTagStr + ": units " + p.playerUnits.Count + ", buildings " + p.playerBuildings.Count);
            }
        }
    }
}
