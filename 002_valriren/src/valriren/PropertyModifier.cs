/*
 * Delegate that receives a property name and an int change amount.
 */
using UnityEngine;

namespace valriren
{
    public delegate void OnValueChanged(string name, int delta);
} // namespace valriren
