/*
 * Drives a unit's animation state machine from the unit's own event stream. On enable it finds the
 * unit, subscribes to its event callback, creates the machine once and requests Stand.
 * OnUnitEventCallBack turns each event into a UnitAnimation request. TriggerState records that
 * request in currentState and switches to the matching singleton state. The walk/stand state
 * writes currentState back itself, first to None and then to Walk or Stand, and several of the
 * event checks below depend on that value.
 */
using UnityEngine;

namespace valriren
{
 /// <summary>
    /// 管理动画状态机基类.
 /// </summary>
	public class AnimationFsmOwner : BaseFSMOwner<AnimationFsmOwner>
	{
		/// <summary>
		/// Can be set in the Inspector; if it is still null when the component is enabled, it is
		/// looked up from this GameObject.
		/// </summary>
		public BaseUnit unit;
		/// <summary>
		/// Last requested animation. It starts as None, is overwritten by TriggerState and by
		/// AnimationState_StandOrMove, and is the value every stop event checks before reverting.
		/// </summary>
		public UnitAnimation currentState = UnitAnimation.None;
        protected override void OnEnable()
		{
			if (unit == null)
			    unit = UnitManager.GetUnit(gameObject);
			if (unit)
			{
				unit.UnitEventCallback += OnUnitEventCallBack;
			}
			if (m_fsm == null)
			{
				m_fsm = new FiniteStateMachine<AnimationFsmOwner> (this);
			}
           // Requested on every enable; TriggerState ignores it if currentState is already Stand.
           TriggerState(UnitAnimation.Stand);
		}

		protected override void OnDisable()
		{
			if (unit)
			{
				unit.UnitEventCallback -= OnUnitEventCallBack;
			}
		}

		/// <summary>
		/// 根据当前帧的单位操作而切换对应的动画状态.
		/// </summary>
		/// <param name="info">Info.</param>
		private void OnUnitEventCallBack(UnitEventInfo info)
		{
		    if (FSM == null || unit == null)
				return;


			switch (info.unitEvent)
			{
				case UnitEvent.MoveStart://单位开始移动时，触发走动画.
					// Move start and stop only request walk/stand while currentState is None, so
					// they never interrupt attack, skill, stun or other states.
					if(currentState == UnitAnimation.None)
						TriggerState (UnitAnimation.DynamicWalkOrStand);//播放动画, 可移动时播放帧动画，不能移动时播放单帧动画
					break;
				case UnitEvent.MoveStop://非Patrol状态停止移动时，触发站立动画.当前的Patrol状态趋向于永久性的动作.
					if (currentState == UnitAnimation.None)
						TriggerState (UnitAnimation.DynamicWalkOrStand);//播放动画, 可移动时播放帧动画，不能移动时播放单帧动画
					break;
				case UnitEvent.StandStart:
					TriggerState (UnitAnimation.DynamicWalkOrStand);//播放动画, 可移动时播放帧动画，不能移动时播放单帧动画
					 break;
				case UnitEvent.StandStop:
					break;
				case UnitEvent.SkillStart://开始技能
					TriggerState (UnitAnimation.Skill);
					break;
				case UnitEvent.SkillComplete://完成技能
					// Stop events revert only when the matching start is still current, so a late
					// stop does not cancel a state that has since taken over, such as Stun.
					if (currentState == UnitAnimation.Skill) 
						TriggerState (UnitAnimation.DynamicWalkOrStand);//播放动画, 可移动时播放帧动画，不能移动时播放单帧动画
					break;
				case UnitEvent.MorphStart:
					TriggerState (UnitAnimation.Morph);
					break;
				case UnitEvent.MorphStop:
					if (currentState == UnitAnimation.Morph)
						TriggerState (UnitAnimation.DynamicWalkOrStand);//播放动画, 可移动时播放帧动画，不能移动时播放单帧动画
					break;
				case UnitEvent.BuildStart:
					TriggerState (UnitAnimation.BuildProcessing);
					break;
				case UnitEvent.BuildProcessing:
					// Repeated build-progress events are harmless because TriggerState ignores a
					// request equal to currentState.
					TriggerState (UnitAnimation.BuildProcessing);
					break;
			    case UnitEvent.BuildFinished:
                    if (currentState == UnitAnimation.BuildProcessing)
                        TriggerState(UnitAnimation.DynamicWalkOrStand);//播放动画, 可移动时播放帧动画，不能移动时播放单帧动画
					break;
				case UnitEvent.AttackActionStart:
					{
						UnitAnimation ani = UnitAnimation.Attack;
						// Attack1 is chosen only when the unit can attack and the first event
						// datum is the int 1. For example, eventData {1} gives Attack1, while {0}
						// or an empty array gives Attack.
						if(unit.canAttack)
						{
							object[] eventData = info.eventData; 
							if(eventData.Length > 0 && eventData[0] is int)
							{
								int attkId = (int)eventData[0];
								if(attkId == 1)
								{
									ani = UnitAnimation.Attack1;
								}
							}
						}
						TriggerState(ani);
					}
					break;
				case UnitEvent.AttackActionStop:
					if(currentState == UnitAnimation.Attack || currentState == UnitAnimation.Attack1)
					    TriggerState (UnitAnimation.DynamicWalkOrStand);//播放动画, 可移动时播放帧动画，不能移动时播放单帧动画
                    break;
				case UnitEvent.HealStart:
					TriggerState(UnitAnimation.Heal);
					break;
				case UnitEvent.HealStop:
					if(currentState == UnitAnimation.Heal)
						TriggerState (UnitAnimation.DynamicWalkOrStand);//播放动画, 可移动时播放帧动画，不能移动时播放单帧动画
					break;
            case UnitEvent.CustomBehaviorStart:
                    TriggerState(UnitAnimation.Custom);
					break;
                case UnitEvent.CustomBehaviorStop:
                    if (currentState == UnitAnimation.Custom)
                        TriggerState(UnitAnimation.DynamicWalkOrStand);//播放动画, 可移动时播放帧动画，不能移动时播放单帧动画
					break;
            case UnitEvent.StunStart:
                    TriggerState(UnitAnimation.Stun);
					break;
            case UnitEvent.StunStop:
                    // Unlike the other stop events, stun end reverts whatever the current state
                    // is.
                    TriggerState(UnitAnimation.DynamicWalkOrStand);//播放动画, 可移动时播放帧动画，不能移动时播放单帧动画
					break;
			}
		}

        /// <summary>
        /// 触发状态机切换状态命令
        /// </summary>
        protected void TriggerState(UnitAnimation ani)
        {
            // Re-requesting the current animation returns early, so ChangeState is not called
            // again for it.
            if (currentState == ani)
                return;

            currentState = ani;
            // Values with no case here, such as None, still update currentState but leave the
            // machine where it is.
            switch (currentState)
            {
                case UnitAnimation.Attack:
                    FSM.ChangeState(AnimationState_Attack.Instance);
                    break;
                case UnitAnimation.Attack1:
                    FSM.ChangeState(AnimationState_Attack1.Instance);
                    break;
                case UnitAnimation.Stun:
                    FSM.ChangeState(AnimationState_Stun.Instance);
                    break;
                case UnitAnimation.Skill:
                    FSM.ChangeState(AnimationState_Skill.Instance);
                    break;
                case UnitAnimation.Heal:
                    FSM.ChangeState(AnimationState_Heal.Instance);
                    break;
                case UnitAnimation.BuildProcessing:
                    FSM.ChangeState(AnimationState_Building.Instance);
                    break;
                case UnitAnimation.Custom:
                    FSM.ChangeState(AnimationState_CustomBehaviour.Instance);
                    break;
                case UnitAnimation.Morph:
                    FSM.ChangeState(AnimationState_Morph.Instance);
                    break;
                case UnitAnimation.Dead:
                    FSM.ChangeState(AnimationState_Dead.Instance);
                    break;
                case UnitAnimation.Stand:
                case UnitAnimation.Walk:
                case UnitAnimation.DynamicWalkOrStand:
                    FSM.ChangeState(AnimationState_StandOrMove.Instance);//当静止或移动时都触发，状态机优化掉同类状态切换，不需要现在做筛选
                    break;
            }
        }
	}
}
