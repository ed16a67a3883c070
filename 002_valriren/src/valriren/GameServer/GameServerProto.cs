/*
 * Enums shared with the game server: an event kind, an opponent kind and error codes. Each
 * request-specific error enum starts at 100, and GameCommandErrorCode groups its codes in blocks
 * of hundreds.
 */
namespace valriren.GameServer
{
    public enum ServerSideEventType
    {
        UnderAttackFinished = 0,
        DebugMessage
    }

    public enum OpponentType
    {
        PLAYER = 0,
        NPC
    }

    /// <summary>
    /// These five request enums each hold one code equal to 100, so the numbers match across types
    /// and only the enum type tells the codes apart.
    /// </summary>
    public enum FindOpponentsErrorCode
    {
        InvalidCount = 100
    }

    public enum ChangeOpponentErrorCode
    {
        INVALID_POSITION = 100
    }

    public enum GetInvasionsErrorCode
    {
        OVER_UPPERLIMIT = 100
    }

    public enum RaidPlayerErrorCode
    {
        PlayerIdNotExist = 100
    }

    public enum GetDefenseErrorCode
    {
        NoDefenseData = 100
    }

    public enum GameCommandErrorCode
    {
        /// <summary>
        /// OK is 0, and implicit numbering makes ServerSideError 1 and BadRequest 2.
        /// </summary>
        OK = 0,
        ServerSideError,
        BadRequest,

        /// <summary>
        /// Later members count up from 10, so NotEnoughDiamond is 11 and InvalidPlayerId is 17.
        /// </summary>
        NotEnoughResource = 10,
        NotEnoughDiamond,
        NotMatchConsume,        // 与服务端计算的消耗不匹配
        InvalidTimestamp,       // 服务端下发的时间戳错误
        InvalidPlayerName,      // 玩家名字有问题
        NotEnoughExp,
        AlreadyAtMaxLevel,
        InvalidPlayerId,


        /// <summary>
        /// Implicit numbering makes InvalidUnitId 101 and NoQueuedUnit 105.
        /// </summary>
        InvalidTeamLeaderId = 100,
        InvalidUnitId,
        InvalidDefaultUnits,
        NoDefaultUnitsAvailable,
        NoUnitFinished,
        NoQueuedUnit,

        /// <summary>
        /// InvalidLevelStars is 201 and InvalidLevelState is 202.
        /// </summary>
        InvalidLevelId = 200,
        InvalidLevelStars,
        InvalidLevelState,


        InvalidBuildingId = 300,
        InvalidBuildingType,
        InvalidCostAmount,
        InvalidProductionAmount,


        /// <summary>
        /// This member has no explicit value, so numbering continues from InvalidProductionAmount
        /// (303): InvalidRuinId is 304 and InvalidBuildingStorage is 311, all still inside the 300
        /// block.
        /// </summary>
        InvalidRuinId,
        InvalidOutpostTeamId,
        InvalidBaseId,
        InvalidIndexId,
        InvalidBuildingState,
        InvalidBuildingLevel,
        InvalidReturnedAmount,
        InvalidBuildingStorage,

        /// <summary>
        /// LandNotFound is 401 and the block runs to InvalidOpponentType at 405.
        /// </summary>
        OpponentIsOnline = 400,
        LandNotFound,
        LandNotInvaded,
        InvaderTypeMismatch,
        CanNotFindNewOpponent,
        InvalidOpponentType,

        InvalidReplayType = 500,
        /// <summary>
        /// InvalidReplayId is 501.
        /// </summary>
        InvalidReplayId,


        /// <summary>
        /// InvalidTrapId is 601 and InvalidUnitState is 604.
        /// </summary>
        InvalidPlayerSkillId = 600,
        InvalidTrapId,
        InvalidPlayerSkillState,
        InvalidTrapState,
        InvalidUnitState,

        InvalidMessageId = 700
    }
}
