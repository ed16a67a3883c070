/*
 * Four tween modes, numbered 0 to 3 in declared order.
 */
using valriren;
using UnityEngine;

namespace valriren.UI
{
    public enum UIAdapterTweenPositionType
    {
        fromLocal, toLocal, fromScale, ToScale,
    }
} // namespace valriren.UI
