/*
 * Second attack state singleton; the base Enter plays Attack1 when the owner picks it for attack
 * id 1.
 */
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 第二种攻击状态的动画状态机单例类
    /// </summary>
    public class AnimationState_Attack1 : BaseAnimationFsmState<AnimationState_Attack1>
    {
        public override UnitAnimation GetStateAnimation()
        {
            return UnitAnimation.Attack1;
        }
    }
}
