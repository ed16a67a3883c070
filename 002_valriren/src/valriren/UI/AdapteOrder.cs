/*
 * Adaptation order choice, where Default aliases Auto, the value 0.
 */
using UnityEngine;

namespace valriren.UI
{
    public enum AdapteOrder //优先顺序
    {
        Auto, 
        Width, 
        Height, 
        Default = Auto,
    };
} // namespace valriren.UI
