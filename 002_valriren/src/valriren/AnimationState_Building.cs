/*
 * Build-in-progress state; it returns Stand, so entering it plays the stand animation.
 */
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 建造中状态
    /// </summary>
    public class AnimationState_Building : BaseAnimationFsmState<AnimationState_Building>
    {
        public override UnitAnimation GetStateAnimation()
        {
            return UnitAnimation.Stand;
        }

    }
}
