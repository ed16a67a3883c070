/*
 * Two unit behaviour kinds, where CanBeAttacked is 0 and MoveTo is 1.
 */
using UnityEngine;

namespace valriren.Actions
{
    public enum UnitBehaviourType
    {
        CanBeAttacked,
        MoveTo
    }
}
