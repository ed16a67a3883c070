/*
 * Morph state keeps the base None animation, so entering it plays nothing.
 */
using UnityEngine;

namespace valriren
{
    public class AnimationState_Morph : BaseAnimationFsmState<AnimationState_Morph>
    {
    }
}
