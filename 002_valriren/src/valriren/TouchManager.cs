/*
 * Touch codes, where SingleTap is 6 and DoubleTap is 7, and seven priorities from CastSkill (0) to
 * Default (6).
 */
using UnityEngine;
namespace valriren
{
    public enum TouchType
    {
        SingleTap = 6,
        DoubleTap = 7,
    }

    public enum TouchPriority
    {
        CastSkill,
        UnitUI,
        SetFlag,
        Team,
        Unit,
        EarthPoint,
        Default,
    }

} // namespace valriren
