/*
 * Defines the unit's AI states. Each is a shared singleton that acts on whichever UnitAIOwner is
 * passed in, so it keeps no per-unit data. Enter issues the order stored in the owner's
 * UnitAIData, Stay re-issues it when UnitAI has marked the data dirty, and Exit cancels the unit's
 * action. Stun freezes the unit and marks it stunned until it leaves that state.
 */
using UnityEngine;
using NodeCanvas.BehaviourTrees;

namespace valriren
{
    public abstract class BaseUnitAIState<T> : State<UnitAIOwner>
        where T : BaseUnitAIState<T>, new()
    {
        /// <summary>
        /// One instance per concrete state type, created lazily on first access and shared by every
        /// owner; the new() constraint lets Activator build it.
        /// </summary>
        private static T m_instance = null;
        public static T Instance
        {
            get
            {
                if (System.Object.Equals(m_instance, null))
                {
                    m_instance = System.Activator.CreateInstance<T>();
                }
                return m_instance;
            }
        }
        protected BaseUnitAIState()
        {

        }
    }//BaseUnitAIState

    /// <summary>
    /// 攻击特定目标
    /// </summary>
    public class UnitAIState_Attack : BaseUnitAIState<UnitAIState_Attack>
    {
        public UnitAIState_Attack()
        {
        }

        public override void Enter(UnitAIOwner owner)
        {
            base.Enter(owner);
            owner.unit.Attack(owner.ai.data.attackTarget);
            // Cleared after the order is issued, so Stay does not repeat it until UnitAI sets a
            // new goal.
            owner.ai.data.dirty = false;
        }

        public override void Stay(UnitAIOwner owner)
        {
            base.Stay(owner);
            if (owner.ai.data.dirty)
            {
                owner.unit.Attack(owner.ai.data.attackTarget);
                owner.ai.data.dirty = false;
            }
        }

        public override void Exit(UnitAIOwner owner)
        {
            base.Exit(owner);
            // Leaving Attack cancels the unit's attack.
            owner.unit.StopAttack();
        }
    }//UnitAIState_Attack

    /// <summary>
    /// 移动到指定目标/移动到特定位置
    /// </summary>
    public class UnitAIState_Move : BaseUnitAIState<UnitAIState_Move>
    {

        public UnitAIState_Move()
        {
        }


        public override void Enter(UnitAIOwner owner)
        {
            base.Enter(owner);
            UnitOwnerMove(owner);
        }


        public override void Stay(UnitAIOwner owner)
        {
            base.Stay(owner);
            if (owner.ai.data.dirty)
            {
                UnitOwnerMove(owner);
                return;
            }
            // Without a new goal, a followed target that has moved makes the unit move to it
            // again; fixed positions are not re-checked.
            if (owner.ai.data.moveTarget != null && owner.unit != null && owner.unit.move != null && owner.unit.move.checkTargetPosChange())
            {
                owner.unit.Move(owner.ai.data.moveTarget);
            }
        }

        /// <summary>
        /// A target takes precedence over a position; with neither set (position zero) no move is
        /// issued, but dirty is still cleared.
        /// </summary>
        protected void UnitOwnerMove(UnitAIOwner owner)
        {

            UnitAI.UnitAIData aiData = owner.ai.data;

            if (aiData.moveTarget != null)
            {
                owner.unit.Move(aiData.moveTarget);
            }
            else if (aiData.movePosition != Vector3.zero)
            {
                owner.unit.Move(aiData.movePosition);
            }

            owner.ai.data.dirty = false;
        }

        public override void Exit(UnitAIOwner owner)
        {
            base.Exit(owner);
            owner.unit.StopMove();
        }
    }//UnitAIState_Move

    /// <summary>
    /// 原地待机
    /// </summary>
    public class UnitAIState_Stand : BaseUnitAIState<UnitAIState_Stand>
    {
        public UnitAIState_Stand()
        {
        }

        public override void Enter(UnitAIOwner owner)
        {
            base.Enter(owner);
            // Tells the unit to stand; Exit pairs this with StopStand.
            owner.unit.Stand();
        }

        public override void Stay(UnitAIOwner owner)
        {
            base.Stay(owner);
        }

        public override void Exit(UnitAIOwner owner)
        {
            base.Exit(owner);
            owner.unit.StopStand();
        }
    }//UnitAIState_Stand

    public class UnitAIState_Skill : BaseUnitAIState<UnitAIState_Skill>
    {
        public UnitAIState_Skill()
        {
        }


        public override void Enter(UnitAIOwner owner)
        {
            base.Enter(owner);
            // Uses the target list stored by UnitAI.UseSkill, then clears dirty so Stay waits for
            // a new list.
            owner.unit.UseDefaultSkill(owner.ai.data.skillTargets);
            owner.ai.data.dirty = false;
        }

        public override void Stay(UnitAIOwner owner)
        {
            base.Stay(owner);
            if (owner.ai.data.dirty)
            {
                owner.unit.UseDefaultSkill(owner.ai.data.skillTargets);
                owner.ai.data.dirty = false;
            }
        }

        public override void Exit(UnitAIOwner owner)
        {
            base.Exit(owner);
        }
    }//UnitAIState_Skill

    public class UnitAIState_Stun : BaseUnitAIState<UnitAIState_Stun>
    {
        public UnitAIState_Stun()
        {
        }

        public override void Enter(UnitAIOwner owner)
        {
            base.Enter(owner);
            // Cancels every ongoing action before marking the unit stunned.
            owner.unit.StopMove();
            owner.unit.StopAttack();
            owner.unit.StopMorph();
            // The flag is raised even when Stun is entered from EnableAI(false), and only Exit
            // lowers it again.
            owner.unit.isStunned = true;
        }

        public override void Stay(UnitAIOwner owner)
        {
            base.Stay(owner);
        }

        public override void Exit(UnitAIOwner owner)
        {
            base.Exit(owner);
            owner.unit.isStunned = false;
        }
    }//UnitAIState_Stun
}//namespace
