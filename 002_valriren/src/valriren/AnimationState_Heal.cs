/*
 * Heal state singleton; the base Enter plays the Heal animation on entry.
 */
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 治疗状态的动画状态机单例类
    /// </summary>
    public class AnimationState_Heal : BaseAnimationFsmState<AnimationState_Heal>
    {
        public override UnitAnimation GetStateAnimation()
        {
            return UnitAnimation.Heal;
        }
    }
}
