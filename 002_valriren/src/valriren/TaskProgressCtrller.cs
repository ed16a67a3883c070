using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Progress bars over the home land buildings that are working on a task: the tech center
    /// while a research runs, the schoolfield while units are trained. One bar per building kind;
    /// a bar hides itself when its time runs out.
    /// </summary>
    public static class TaskProgressCtrller
    {
        private const string PrefabPath = "UI/Defense/UI_TaskProgress";

        private static Dictionary<UnitIDEnum, UI_TaskProgress> s_progress = new Dictionary<UnitIDEnum, UI_TaskProgress>();

        public static void AddProgress(UnitIDEnum buildingID)
        {
            Building b = DefenseManager.Instance.GetSingleBuilding(buildingID);
            if (b != null)
            {
                AddProgress(b);
            }
        }

        /// <summary>
        /// Shows the bar when the building has a task running; other buildings get none.
        /// </summary>
        public static void AddProgress(Building b)
        {
            switch (b.unitID)
            {
                case UnitIDEnum.US_TechCenter:
                    TechLevelUpData tech = TechLevelUpMgr.GetInstance().Data;
                    if (tech.LevelUping)
                    {
                        int id;
                        UI_UnitType type = tech.GetLevelUpingUnit(out id);
                        ILevelUpInfo info = GetLevelUpInfo(tech, type, id);
                        Show(b, type, id, info.LevelUpWholeTime, info.LevelUpLeftTime, 0);
                    }
                    break;
                case UnitIDEnum.US_Schoolfield:
                    MilitaryAssignmentMgr military = MilitaryAssignmentMgr.GetInstance();
                    List<TeamLeaderID> leaders = military.Data.m_creatingUnitsleaders;
                    if (leaders.Count > 0)
                    {
                        // The training of all leaders runs side by side, so the bar runs until the
                        // longest one ends; the icon is the unit the first leader is training.
                        UnitIDEnum unit = military.Data.m_leadersForce[leaders[0]].CreatingUnit;
                        float timeLeft = military.TimeLeft;
                        Show(b, UI_UnitType.Unit, (int)unit, timeLeft, timeLeft, leaders.Count);
                    }
                    break;
            }
        }

        public static void RemoveProgress(UnitIDEnum buildingID)
        {
            UI_TaskProgress ui;
            if (s_progress.TryGetValue(buildingID, out ui) && ui != null)
            {
                ui.Show(false);
            }
        }

        /// <summary>
        /// Bars of an earlier scene are destroyed with it, so a missing one is loaded again.
        /// </summary>
        private static void Show(Building b, UI_UnitType type, int id, float totalTime, float timeLeft, int count)
        {
            UI_TaskProgress ui;
            if (!s_progress.TryGetValue(b.unitID, out ui) || ui == null)
            {
                ui = UtilUI.AddChild<UI_TaskProgress>(UI_Defense.Instance.transform, PrefabPath);
                s_progress[b.unitID] = ui;
            }
            ui.Show(true, b.gameObject, type, id, totalTime, timeLeft, count);
        }

        private static ILevelUpInfo GetLevelUpInfo(TechLevelUpData tech, UI_UnitType type, int id)
        {
            switch (type)
            {
                case UI_UnitType.Skill:
                    return tech.m_skills[(SkillIDEnum)id];
                case UI_UnitType.Mine:
                    return tech.m_traps[(UnitIDEnum)id];
                default:
                    return tech.m_units[(UnitIDEnum)id];
            }
        }
    }
}
