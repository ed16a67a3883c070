using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 技能状态的动画状态机单例类
    /// </summary>
    public class AnimationState_Skill : BaseAnimationFsmState<AnimationState_Skill>
    {
    }
}
