/*
 * Level enums covering config columns, level types, level events and status, and missions and
 * their status, plus a handler delegate that receives a LevelEventType.
 */
using LitJson;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Members are numbered from 0 in declared order, Id at 0 through SkillFix at 13, so inserting
    /// or reordering a member shifts every later value.
    /// </summary>
    public enum LevelConfigColumn {
        Id, Type, Chapter, ContentTerm, AwardTerm, MissionMain, MissionBranch1, MissionBranch2, UnitMax, SkillMax, UnitOp, UnitFix, SkillOp, SkillFix,
    }

    public enum LevelType {
        Main = 0, 
        Branch = 1, 
    }

    public enum LevelEventType
    {
        Start, 
        Pause, 
        Resume, 
        Win, 
        Fail, 
        End
    }

    public enum LevelStatus
    {
        NotStart, 
        NotComplete, 
        Win, 
        Fail, 
        Pause, 
    }

    public enum MissionType {
        MM, //Main Mission
        BM1, //Branch Mission 1
        BM2, //Branch Mission 2
        /// <summary>
        /// MT_DEFAULT and Main are aliases of MM (0), so the enum has only three distinct values.
        /// </summary>
        MT_DEFAULT = MM,
        Main = MM,
    }

    public enum MissionStatus {
        None, 
        progress, 
        complete, 
        fail,
        /// <summary>
        /// These are aliases of complete (2) and fail (3).
        /// </summary>
        MS_COMPLETED = complete,
        MS_FAILED = fail,
    }

    public enum MissionStatusMask
    {
        nothing = 0,
        /// <summary>
        /// Each value is a separate bit, so flags combine with OR and are tested with AND; for
        /// example, isMain|isDone is 0x005.
        /// </summary>
        isMain = 0x001, 
        isSucc = 0x002, 
        isDone = 0x004, 
    }

    public delegate void LevelEventHandler(LevelEventType type);

} // namespace valriren
