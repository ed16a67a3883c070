/*
 * Movement-path states for a state machine over MovePathFsmOwner, with one shared instance per
 * state type. Stay first asks changeState whether to switch, and runs MovePathUpdate only when the
 * state stays; Enter runs MovePathEnter. StateMovePath advances pathing and move checks each tick.
 * It switches to StateReMove when it touches a locked agent with changeMark set, or to
 * StateTouchSameTarget. StateIdel stops movement and switches to StateMoveDirect while the path is
 * incomplete, or to StateSkyIdel for sky units.
 */
using System;
using UnityEngine;

namespace valriren.move
{
	public abstract class StateMovePathBase<T> : State<MovePathFsmOwner> where T : StateMovePathBase<T>, new()
	{
		private static T m_instance;

		public static T Instance
		{
			get
			{
				// Created lazily on first access, with nonPublic set to true so a non-public
				// constructor also works. One instance serves every owner, so per-owner data lives
				// on MovePathFsmOwner and not in state fields.
				if ((T)null == m_instance)
				{
					m_instance = (T)Activator.CreateInstance(typeof(T), true);
				}
				return m_instance;
			}
		}

		public override void Stay(MovePathFsmOwner owner)
		{
			// When changeState switches, this tick's update for the old state is skipped.
			if (!changeState(owner))
			{
				MovePathUpdate(owner);
			}
		}

		public override void Enter(MovePathFsmOwner owner)
		{
			MovePathEnter(owner);
		}

		public virtual void MovePathEnter(MovePathFsmOwner owner)
		{
		}

		public virtual void MovePathUpdate(MovePathFsmOwner owner)
		{
		}

		protected virtual bool changeState(MovePathFsmOwner owner)
		{
			return false;
		}
	}
	public class StateMovePath : StateMovePathBase<StateMovePath>
	{
		public override void MovePathEnter(MovePathFsmOwner owner)
		{
			owner.m_movePath.initAround();
		}

		public override void MovePathUpdate(MovePathFsmOwner owner)
		{
			owner.m_movePath.updatePathing(PvpTime.deltaTime);
			owner.m_movePath.updatePathDistance();
			owner.m_movePath.updateReMoveState(PvpTime.deltaTime);
			owner.m_movePath.checkMoveState(PvpTime.deltaTime);
		}

		protected override bool changeState(MovePathFsmOwner owner)
		{
			// The locked-agent check runs before the same-target check, so it wins when both hold.
			if (owner.m_movePath.m_RVOController.touchedLockedAgent && owner.m_movePath.changeMark)
			{
				owner.FSM.ChangeState(StateMovePathBase<StateReMove>.Instance);
				return true;
			}
			if (owner.m_movePath.checkTouchSameTargetCode())
			{
				owner.FSM.ChangeState(StateMovePathBase<StateTouchSameTarget>.Instance);
				return true;
			}
			return false;
		}
	}
	public class StateIdel : StateMovePathBase<StateIdel>
	{
		public override void MovePathEnter(MovePathFsmOwner owner)
		{
			owner.m_movePath.StopMovingImp();
			// Entering idle stops movement and resets the hard-around counter.
			owner.m_movePath.m_iHardAroundCount = 0;
		}

		public override void MovePathUpdate(MovePathFsmOwner owner)
		{
			owner.m_movePath.checkMoveState(PvpTime.deltaTime);
		}

		protected override bool changeState(MovePathFsmOwner owner)
		{
			// The incomplete-path check comes first, so a sky unit with a path still moves
			// directly instead of sky-idling.
			if (!owner.m_movePath.isCompletedPath())
			{
				owner.FSM.ChangeState(StateMovePathBase<StateMoveDirect>.Instance);
				return true;
			}
			if (owner.m_movePath.isSkyUnit)
			{
				owner.FSM.ChangeState(StateMovePathBase<StateSkyIdel>.Instance);
				return true;
			}
			return false;
		}
	}
}
