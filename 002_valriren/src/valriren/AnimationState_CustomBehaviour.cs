using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 自定义行为状态的动画状态机单例类
    /// </summary>
    public class AnimationState_CustomBehaviour : BaseAnimationFsmState<AnimationState_CustomBehaviour>
    {
    }
}
