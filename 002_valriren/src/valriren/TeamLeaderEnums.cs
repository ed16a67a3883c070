/*
 * Team leader enums: level-up results, a UI callback interface for manual level-up and quit
 * requests, and training, put-in area and role states.
 */
using System;
using UnityEngine;

namespace valriren
{
    public enum TeamLeaderLevelUpResult
    {
        /// <summary>
        /// Success is 0, so a default TeamLeaderLevelUpResult reads as Success.
        /// </summary>
        Success,
        InValidLeader,
        LowMilitaryAcademyLevel,
        LowExp,
        NotEnoughResource,
        NotEnoughDiamond,
        MaxLevel,
    }

    public interface TeamLeaderLevelUpUICallBack
    {
        /// <summary>
        /// useDiamond defaults to false. Default parameter values come from the declaration the
        /// call is compiled against, so calls made through this interface get false.
        /// </summary>
        void ManualLevelUpRequest(TeamLeaderID leaderID, bool useDiamond = false);
        void QuitRequest();
    }

    public enum TeamLeaderTrainingState
    {
        None,
        Training,
    }

    public enum TeamPutInAreaStatus
    {
        Default,
        Active,
        Obsolete,
        Hidden,
        Attacking,
    }

    public enum TeamRole
    {
        Attacker,
        Defender,
        Supporter,
    }
} // namespace valriren
