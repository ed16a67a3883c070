/*
 * Attack state singleton; the base Enter plays the Attack animation when the machine enters it.
 */
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 攻击状态的动画状态机单例类
    /// </summary>
    public class AnimationState_Attack : BaseAnimationFsmState<AnimationState_Attack>
    {
        public override UnitAnimation GetStateAnimation()
        {
            return UnitAnimation.Attack;
        }
    }
}
