/*
 * Stun state. Its Enter replaces the base one, so instead of playing the Stun value it stops the
 * unit's current animation.
 */
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 眩晕状态的动画状态机单例类
    /// </summary>
    public class AnimationState_Stun : BaseAnimationFsmState<AnimationState_Stun>
    {
        public override UnitAnimation GetStateAnimation()
        {
            return UnitAnimation.Stun;
        }


        public override void Enter(AnimationFsmOwner owner)
        {
            if (owner == null || owner.unit == null || owner.unit.aniCom==null)
                return;

            owner.unit.aniCom.StopAnimation();
        }

    }
}
