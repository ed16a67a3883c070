/*
 * Team icon kinds: None is 0, Idle 1, Attack 2 and Move 3.
 */
using UnityEngine;

namespace valriren.UI
{
    public enum UITeamIconType
    {
        None,
        Idle,
        Attack,
        Move,
    }
} // namespace valriren.UI
