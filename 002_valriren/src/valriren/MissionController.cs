using System.Collections.Generic;
using NodeCanvas.BehaviourTrees;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Runs the level's missions: starts and stops the mission trees that MissionsConfig holds,
    /// keeps the main mission's status and the results of this level's missions, and switches
    /// the level AI (the trees and unit AI of the other sides) on and off.
    /// </summary>
    public class MissionController : LevelSingleton<MissionController>
    {
        private const string kMissionPrefsKey = "Mission_{0}_{1}";

        /// <summary>
        /// Results of the level being played: done or not, per mission.
        /// </summary>
        private static Dictionary<MissionType, bool> s_missionResults = new Dictionary<MissionType, bool>();

        private MissionStatus m_mainMissionStatus = MissionStatus.None;
        private bool m_levelAIActive = true;

        public MissionStatus MainMissionStatus
        {
            get { return m_mainMissionStatus; }
            set { m_mainMissionStatus = value; }
        }

        public bool isLevelAIActive
        {
            get { return m_levelAIActive; }
        }

        protected override void Initialize()
        {
            base.Initialize();
            s_missionResults.Clear();
            m_mainMissionStatus = MissionStatus.None;
            m_levelAIActive = true;
        }

        /// <summary>
        /// True when the mission of this level was recorded as done.
        /// </summary>
        public static bool CheckMission(MissionType type)
        {
            bool done;
            return s_missionResults.TryGetValue(type, out done) && done;
        }

        public static void SaveMission(MissionType type, bool done)
        {
            s_missionResults[type] = done;
        }

        public void SaveMM(bool win)
        {
            SaveMission(MissionType.MM, win);
        }

        /// <summary>
        /// Keeps the results of this level's missions in the player's preferences, by level name.
        /// </summary>
        public void SaveLevel()
        {
            foreach (var kvp in s_missionResults)
            {
                PlayerPrefs.SetInt(string.Format(kMissionPrefsKey, Application.loadedLevelName, kvp.Key), kvp.Value ? 1 : 0);
            }
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Activates and starts the trees of the missions of that type.
        /// </summary>
        public void StartMission(MissionType type)
        {
            List<GameObject> missions = GetMissionObjects(type, true);
            for (int i = 0; i < missions.Count; i++)
            {
                missions[i].SetActive(true);
                BehaviourTreeOwner bto = missions[i].GetComponent<BehaviourTreeOwner>();
                BehaviourTreeOwnerUtil.SetActive(bto, true);
            }
            if (type == MissionType.MM)
            {
                m_mainMissionStatus = MissionStatus.progress;
            }
        }

        /// <summary>
        /// Stops the branch missions; the main mission goes on.
        /// </summary>
        public void ClearMissions()
        {
            List<GameObject> missions = GetMissionObjects(MissionType.MM, false);
            for (int i = 0; i < missions.Count; i++)
            {
                BehaviourTreeOwner bto = missions[i].GetComponent<BehaviourTreeOwner>();
                BehaviourTreeOwnerUtil.SetActive(bto, false);
                missions[i].SetActive(false);
            }
        }

        /// <summary>
        /// Switches the level AI: every behaviour tree that is not a mission, and the AI and trees
        /// of the units that the local player does not own.
        /// </summary>
        public void SetLevelAI(bool active)
        {
            m_levelAIActive = active;
            BehaviourTreeOwner[] owners = FindObjectsOfType<BehaviourTreeOwner>();
            for (int i = 0; i < owners.Length; i++)
            {
                BehaviourTreeOwner bto = owners[i];
                if (bto == null || bto.GetComponent<UIMission>() != null || UnitManager.GetUnit(bto.gameObject) != null)
                {
                    continue;
                }
                BehaviourTreeOwnerUtil.SetActive(bto, active);
            }
            List<BaseUnit> units = UnitManager.allUnits;
            if (units == null)
            {
                return;
            }
            for (int i = 0; i < units.Count; i++)
            {
                BaseUnit u = units[i];
                if (u == null || u.isLocalPlayerUnit)
                {
                    continue;
                }
                if (u.aiOwner != null)
                {
                    u.aiOwner.EnableAI(active);
                }
                if (u.btOwner != null && u.battle != null)
                {
                    BehaviourTreeOwnerUtil.SetActive(u.btOwner, active);
                }
            }
        }

        /// <summary>
        /// The mission objects of MissionsConfig whose type is (or, with match false, is not) the
        /// given one.
        /// </summary>
        private List<GameObject> GetMissionObjects(MissionType type, bool match)
        {
            List<GameObject> result = new List<GameObject>();
            MissionsConfig config = MissionsConfig.instance;
            if (config == null)
            {
                return result;
            }
            for (int i = 0; ; i++)
            {
                GameObject go = config.GetMissionObject(i);
                if (go == null)
                {
                    break;
                }
                UIMission m = go.GetComponent<UIMission>();
                MissionType t = m != null ? m.m_missionType : MissionType.MM;
                if ((t == type) == match)
                {
                    result.Add(go);
                }
            }
            return result;
        }
    }
}
