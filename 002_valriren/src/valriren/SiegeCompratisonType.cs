/*
 * Five comparison operators ordered from Less (0) to Greater (4), and a choice between comparing a
 * value or a percent.
 */
using UnityEngine;

namespace valriren
{
    public enum SiegeCompratisonTypes
    {
        Less,
        LessOrEqual,
        Equal,
        GreaterOrEqual,
        Greater,
    }
    public enum SiegeCompratisonCategory
    {
        value,
        percent,
    }
}
