using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 结算过死亡状态的动画状态机单例类
    /// </summary>
    public class AnimationState_Dead : BaseAnimationFsmState<AnimationState_Dead>
    {
    }
}
