/*
 * Base for animation states. Each concrete type is a lazily created singleton shared by every
 * owner, so per-unit data lives on AnimationFsmOwner. The default Enter plays the animation that
 * GetStateAnimation returns.
 */
using UnityEngine;

namespace valriren
{
    public abstract class BaseAnimationFsmState<T> : State<AnimationFsmOwner>
          where T : BaseAnimationFsmState<T>, new()
    {
        #region 单例
        /// <summary>
        /// Being static in a generic class, this gives one instance per concrete state type.
        /// </summary>
        static T m_instance;

        protected BaseAnimationFsmState() { }

        public static T Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new T();
                }
                return m_instance;
            }
        }
        #endregion

        public virtual UnitAnimation GetStateAnimation()
        {
            return UnitAnimation.None;
        } 

        public override void Enter(AnimationFsmOwner owner)
        {
            if (owner == null || owner.unit == null || owner.unit.aniCom == null)
                return;

            UnitAnimation ani = GetStateAnimation();
            // None, the default, means the state plays nothing on entry.
            if (ani == UnitAnimation.None)
                return;
            owner.unit.aniCom.PlayAnimation(ani);
        }
    }
}
