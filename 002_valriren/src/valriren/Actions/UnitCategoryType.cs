/*
 * Three unit category kinds, numbered 0, 1 and 2 in declared order.
 */
using UnityEngine;
using valriren;

namespace valriren.Actions
{
    public enum UnitCategoryType
    {
        SceneUnit, ID, Alias
    }
} // namespace valriren.Actions
