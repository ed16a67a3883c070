/*
 * Shared state for idle and moving units. It picks Walk or Stand from unit.isMoving on entry and
 * on each Stay, and plays a clip only when that choice changes, so repeated Stay calls do not
 * restart it.
 */
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// 站立或者移动
    /// </summary>
    public class AnimationState_StandOrMove : BaseAnimationFsmState<AnimationState_StandOrMove>
    {
        public override UnitAnimation GetStateAnimation()
        {
            return UnitAnimation.DynamicWalkOrStand;
        }

        public override void Enter(AnimationFsmOwner owner)
        {
            // Clearing to None makes the next check differ from both Walk and Stand, so entering
            // always plays the matching clip.
            owner.currentState = UnitAnimation.None;
            UpdateDynamicWalkOrStand(owner);
        }

        public override void Stay(AnimationFsmOwner owner)
        {
            UpdateDynamicWalkOrStand(owner);
        }


        public override void Exit(AnimationFsmOwner owner)
        {
            if (owner == null || owner.unit == null || owner.unit.aniCom == null)
                return;

            // Leaving the state ends the move-speed matching that Walk starts.
            owner.unit.aniCom.endMoveSpeed();
        }

        protected void UpdateDynamicWalkOrStand(AnimationFsmOwner owner)
        {
            if (owner == null || owner.unit == null || owner.unit.aniCom == null)
                return;

            BaseUnit unit = owner.unit;
            AnimationComponent aniCom = unit.aniCom;
            if (unit.isMoving)
            {
                if (owner.currentState != UnitAnimation.Walk)
                {
                    owner.currentState = UnitAnimation.Walk;
                    aniCom.PlayAnimation(owner.currentState);
                    // Speed matching runs only while walking; the stand branch ends it before
                    // playing Stand.
                    aniCom.beginMatchingMoveSpeed();
                }
            }
            else
            {
                if (owner.currentState != UnitAnimation.Stand)
                {
                    owner.currentState = UnitAnimation.Stand;
                    aniCom.endMoveSpeed();
                    aniCom.PlayAnimation(owner.currentState);
                }
            }
        }
    }
}
