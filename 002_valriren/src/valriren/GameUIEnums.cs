/*
 * UI enums, plus delegate types for show and hide toggles, unread-message counts and achievement
 * completion.
 */
using UnityEngine;

namespace valriren
{
    public enum MouseArrowType
    {
        none,
        move,
        attack,
    }

    public enum PlayerUIEnum
    {
        all,
        unit,
        skill,
    }

    public enum PointState
    {
        inacive,
        done,
        current,
    }

    public enum SceneDebugerType
    {
        None,
        DefenseEdit,
    }

    public enum SiegeUI
    {
        UI_GameOver,
    }

    /// <summary>
    /// Null is the last member (4), not 0, so a default TradeType is Diamond.
    /// </summary>
    public enum TradeType
    {
        Diamond,
        Skill,
        Vitality,
        LevelUnlock,
        Null,
    }

    public delegate void ShowAction(bool isShow);

    public delegate void UnreadMsgChangedDelegate(int count);

    public delegate void OnAchievementComplete(AchievementItem item);
} // namespace valriren
