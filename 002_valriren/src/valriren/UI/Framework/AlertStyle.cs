/*
 * Three alert sizes: Small is 0, Normal is 1 and Large is 2.
 */
using UnityEngine;
namespace valriren.UI.Framework
{
    public enum AlertStyle
    {
        Small,
        Normal,
        Large,
    }
} // namespace valriren.UI.Framework
