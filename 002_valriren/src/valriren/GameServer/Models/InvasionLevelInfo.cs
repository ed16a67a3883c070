/*
 * Invader, land, level and replay enums. NpcInvader and PlayerInvader mix small kind values with
 * start and end pairs that bound ID segments.
 */
namespace valriren.GameServer.Models
{
    public enum NpcInvader
    {
        /// <summary>
        /// DynamicLevel is 0, which lies outside both template segments below.
        /// </summary>
        DynamicLevel = 0,

        // 模板(简单, 难度1和2)关卡模板的ID段
        TemplateLevelStartId = 200000,
        /// <summary>
        /// This segment spans 200000 to 299999, which is 100000 IDs, and it ends just below the
        /// start of the resource segment.
        /// </summary>
        TemplateLevelEndId = 299999,

        // 模板(简单, 难度1和2)资源关卡模板的ID段
        TemplateResourceLevelStartId = 300000,
        TemplateResourceLevelEndId = 399999
    }

    public enum PlayerInvader
    {
        Base = 0,

        ResourceBase = 1,

        // 玩家基地伪装ID段
        FakeBaseStartId = 401100,
        /// <summary>
        /// The fake base segment covers 401100 to 402999, which is 1900 IDs.
        /// </summary>
        FakeBaseEndId = 402999,

        // 玩家资源基地伪装ID段
        FakeResourceBaseStartId = 502000,
        /// <summary>
        /// The fake resource base segment covers 502000 to 502999, which is 1000 IDs.
        /// </summary>
        FakeResourceBaseEndId = 502999
    }

    public enum LandState
    {
        Invaded = 1,

        FreeVillage = 2,

        ResourceBase = 3
    }

    public enum InvasionLevelState
    {
        /// <summary>
        /// Unlocked is 0, Occupied 1 and Invaded 2, whereas LandState starts at 1.
        /// </summary>
        Unlocked = 0,
        Occupied,
        Invaded,
    }

    public enum ReplayType
    {
        Defense = 0,

        Attack = 1
    }
}
