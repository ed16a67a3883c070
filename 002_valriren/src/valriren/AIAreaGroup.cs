/*
 * Coordinates a squad of units keyed by network ID so that they carry out team commands (force
 * move, force attack, move-attack, patrol, area defend, follow-protect, hold) together. Command
 * stores the order and adjusts the target. It then picks a reference member, sorts members, lays
 * out formation slots and dispatches to a per-command start handler. Update runs the matching
 * per-command update handler each tick, using member states that SetMemberState keeps as
 * current/previous pairs. AddUnit and RemoveUnit rebuild the formation and re-share membership.
 * Update also gathers one shared list of enemies that it hands to every member.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding;

namespace valriren
{
    /// <summary>
    /// Holds all per-member bookkeeping in parallel dictionaries keyed by the unit's networkID.
    /// AddUnit and RemoveUnit must keep these dictionaries in step, because several methods index
    /// them directly without a ContainsKey check.
    /// </summary>
    public class AIAreaGroup
	{
		/// <summary>
		/// Per-member progress toward the current command. RefreshSpeed maps each value to a speed.
		/// The update handlers detect arrival by comparing the current value with the last one.
		/// </summary>
		public enum MemberState{
			AtTarget,
			Formation,
			NeedSpeedUp,
			NeedSlowDown,
			insideCurArea,
			leaveFromGroup,
			Supporting
		}

        /// <summary>
        /// Set once by the constructor and not read anywhere else in this class.
        /// </summary>
        readonly public bool m_isInActiveTeam;
        public readonly ushort m_groupID;
        protected int m_teamID = -1;
        public int teamID { get { return m_teamID; } set { m_teamID = value; } }
		/// <summary>
		/// Member GameObjects by networkID; its key set is what every per-member loop walks.
		/// </summary>
		protected Dictionary<int, UnityEngine.GameObject> m_members = new Dictionary<int, UnityEngine.GameObject>();
        /// <summary>
        /// Same keys as m_members, holding the Unit components; the stabilize layout reads body
        /// radii from it.
        /// </summary>
        protected Dictionary<int, BaseUnit> m_unitMembers = new Dictionary<int, BaseUnit>();
        protected Dictionary<int, UnityEngine.Vector3> m_points = new Dictionary<int, UnityEngine.Vector3>();
		protected TeamCommandType m_commandType;
		protected UnityEngine.GameObject m_targetObject;
		protected UnityEngine.Vector3 m_targetPos;
		protected UnityEngine.GameObject m_referenceObject;
		protected float m_defendDistance;
		protected float m_enemyDistance;
		protected float m_followDistance;
		protected float m_followEnemyDistance;
        protected float m_memberDistance;
        protected float m_targetDistance;
        protected UnityEngine.Vector3 m_teamForward;
        protected UnityEngine.Vector3 m_teamRight;
        protected float m_teamSpeed;
        protected GroupRoleComp m_comparer;
        /// <summary>
        /// Pathfinding connected-area number taken from the first member's position when it joins.
        /// Formation slots outside this area are skipped unless the unit flies.
        /// </summary>
        protected uint m_areID;

        protected float m_patrolStayTime;
        protected List<UnityEngine.Vector3> m_formationPositions;
        /// <summary>
        /// Maps a formation slot index to its mirror slot on the other side of the same rank, in
        /// both directions; filled by ComputeFormation.
        /// </summary>
        protected Dictionary<int, int> m_symmetricPos;
        /// <summary>
        /// Current state per member; written only through SetMemberState after AddUnit seeds it.
        /// </summary>
        protected Dictionary<int, MemberState> m_memberState;
        /// <summary>
        /// State each member had before the last SetMemberState call; used to fire CommandComplete
        /// once, on the transition into AtTarget.
        /// </summary>
        protected Dictionary<int, MemberState> m_memberLastState;
        protected Dictionary<int, UnityEngine.Vector3> m_groupFormation;
        /// <summary>
        /// Where each member is sent by the start handlers. AddUnit seeds it with the unit's
        /// position. MemberChooseFormation or the stabilize layout then overwrite it.
        /// </summary>
        protected Dictionary<int, UnityEngine.Vector3> m_memberFinalTargetPos;
        /// <summary>
        /// networkID to index in m_allMemberSorted, rewritten by SortMemberByFormation.
        /// </summary>
        protected Dictionary<int, int> m_groupFormationOrder;
        /// <summary>
        /// Members sorted by GroupRoleComp; index i receives formation slot i.
        /// </summary>
        protected List<GroupFormationOrder> m_allMemberSorted;
        protected Dictionary<int, GroupFormationRole> m_memberRole;
        /// <summary>
        /// Start and update handlers per command type. Types with no entry (None, Patrol) make
        /// ProcessCommand and Update skip the handler step.
        /// </summary>
        protected Dictionary<TeamCommandType, CommandFunc> m_startCmdFunc;
        protected Dictionary<TeamCommandType, CommandFunc> m_updateCmdFunc;

        /// <summary>
        /// Remaining patrol points; the first one is the current goal. UpdateMoveAttack rotates it
        /// after each stay.
        /// </summary>
        protected List<UnityEngine.Vector3> m_patrolTargets;
        /// <summary>
        /// Union of enemies the members are engaged with, rebuilt by each Update and handed to
        /// every member.
        /// </summary>
        protected List<BaseUnit> m_teamTargets;

        /// <summary>
        /// Starts with no command and default ranges. The handler tables are built here, so
        /// DestroyAIAreaGroup is the only thing that empties them.
        /// </summary>
        public AIAreaGroup(ushort groupID, bool isInActiveTeam)
		{
            m_isInActiveTeam = isInActiveTeam;
			m_groupID = groupID;
			m_commandType = TeamCommandType.None;
			m_members = new Dictionary<int, UnityEngine.GameObject> ();
			m_memberState = new Dictionary<int, MemberState> ();
			m_memberLastState = new Dictionary<int, MemberState> ();
            m_groupFormation = new Dictionary<int, Vector3>();
            m_memberRole = new Dictionary<int, GroupFormationRole>();
			m_groupFormationOrder = new Dictionary<int, int>();
			m_allMemberSorted = new List<GroupFormationOrder>();
			m_symmetricPos = new Dictionary<int, int>();
            m_memberFinalTargetPos = new Dictionary<int, Vector3>();
            m_patrolTargets = new List<Vector3>();
			m_teamTargets = new List<BaseUnit> ();
            // Spacing between formation slots and the radius that counts as reaching the target at
            // command start, in the same units as Util2D.Distance2DLogic.
            m_memberDistance = 20;
            m_targetDistance = 50;
            m_defendDistance = 500.0f;
            // The enemy search ring always starts 300 beyond the defend radius: 500 + 300 = 800.
            // The follow ring below is likewise 200 + 300 = 500.
            m_enemyDistance = m_defendDistance + 300.0f;
            m_followDistance = 200.0f;
            m_followEnemyDistance = m_followDistance + 300.0f;
            m_teamSpeed = 1.0f;
            m_comparer = new GroupRoleComp();
            m_formationPositions = new List<UnityEngine.Vector3>();
            // Placeholder axes until ComputeTeamForward runs. AddUnit lays out formation with
            // whatever axes are current.
            m_teamForward = Vector3.up;
            m_teamRight = Vector3.right;

			// Each table must hold exactly one entry per command type. Dictionary.Add throws on a
			// duplicate key.
			m_startCmdFunc = new Dictionary<TeamCommandType, CommandFunc> ();
			m_startCmdFunc.Add (TeamCommandType.ForceMove, StartForceMove);
			m_startCmdFunc.Add (TeamCommandType.ForceAttack, StartForceAttack);
			m_startCmdFunc.Add (TeamCommandType.MoveAttack, StartMoveAttack);
			m_startCmdFunc.Add (TeamCommandType.AreaDefend, StartAreaDefend);
			m_startCmdFunc.Add (TeamCommandType.FollowProtect, StartFollowProtect);
			m_startCmdFunc.Add (TeamCommandType.Hold, StartHold);

			m_updateCmdFunc = new Dictionary<TeamCommandType, CommandFunc> ();
			m_updateCmdFunc.Add (TeamCommandType.ForceMove, UpdateForceMove);
			m_updateCmdFunc.Add (TeamCommandType.ForceAttack, UpdateForceAttack);
			m_updateCmdFunc.Add (TeamCommandType.MoveAttack, UpdateMoveAttack);
			m_updateCmdFunc.Add (TeamCommandType.AreaDefend, UpdateAreaDefend);
			m_updateCmdFunc.Add (TeamCommandType.FollowProtect, UpdateFollowProtect);
			m_updateCmdFunc.Add (TeamCommandType.Hold, UpdateHold);
		}

        public uint AreaID { get { return m_areID; } }

        /// <summary>
        /// Starts at -1 so the first Command produces ID 0. Every Command call bumps it, including
        /// ones that end up doing nothing.
        /// </summary>
        int mCommandID = -1;
        public int commandID { get { return mCommandID; } }
        private void addCommandID()
        {
            mCommandID++;
        }

        public Dictionary<int, UnityEngine.GameObject> GetGroupMembers()
		{
			return m_members;
		}

		/// <summary>
		/// Clears and nulls the collections and drops the target and reference objects. The group
		/// cannot be used afterwards: Update, AddUnit and RemoveUnit dereference the nulled fields.
		/// </summary>
		public void DestroyAIAreaGroup()
		{
			m_members.Clear ();
            m_unitMembers.Clear();
			m_memberState.Clear ();
			m_memberLastState.Clear ();
			m_groupFormation.Clear ();
			m_memberRole.Clear ();
			m_startCmdFunc.Clear ();
			m_updateCmdFunc.Clear ();
			m_symmetricPos.Clear ();
			m_groupFormationOrder.Clear ();
			m_memberFinalTargetPos.Clear ();
			m_allMemberSorted.Clear ();
			m_patrolTargets.Clear ();
            m_teamTargets.Clear();
            m_teamTargets = null;
            m_patrolTargets = null;
            m_members = null;
			m_memberState = null;
			m_memberLastState = null;
			m_groupFormation = null;
			m_memberRole = null;
			m_targetObject = null;
			m_referenceObject = null;
			m_startCmdFunc = null;
			m_symmetricPos = null;
			m_updateCmdFunc = null;
			m_groupFormationOrder = null;
			m_memberFinalTargetPos = null;
			m_allMemberSorted = null;
		}

        /// <summary>
        /// Recomputes the area from the reference member's current position; requires a reference
        /// object to have been chosen.
        /// </summary>
        public void ResetAreaID()
        {
            m_areID = GetAreaID(m_referenceObject.transform.position);
        }

		/// <summary>
		/// Ignores null objects and objects that UnitManager does not resolve to a Unit. The
		/// ContainsKey guards make adding the same unit twice leave its stored data unchanged. The
		/// formation rebuild and re-share below still run for a duplicate.
		/// </summary>
		public void AddUnit(UnityEngine.GameObject unitObject)
		{
            if (unitObject != null)
			{
                // Keys come from the Unit's networkID, so the GameObject must already be
                // registered with UnitManager.
                Unit unit = UnitManager.GetUnit(unitObject) as Unit;
                if (unit == null)
                {
                    return;
                }
				if (!m_members.ContainsKey(unit.networkID))
				{
					m_members.Add (unit.networkID, unitObject);
                    m_unitMembers.Add(unit.networkID, unit);
				}

                // Only the first member fixes the group's pathfinding area; later joins and
                // RemoveUnit leave it alone.
                if (m_members.Count == 1)
                {
                    m_areID = GetAreaID(unitObject.transform.position);
                }

                // A newcomer starts as NeedSpeedUp in both current and last state. RefreshSpeed
                // then gives it its own buff speed until states are recomputed.
                if (!m_memberState.ContainsKey(unit.networkID))
				{
					m_memberState.Add(unit.networkID, MemberState.NeedSpeedUp);
					m_memberLastState.Add(unit.networkID, MemberState.NeedSpeedUp);
				}

                if (!m_groupFormation.ContainsKey(unit.networkID))
				{
                    m_groupFormation.Add(unit.networkID, Vector3.zero);
				}

                if (!m_groupFormationOrder.ContainsKey(unit.networkID))
				{
                    m_groupFormationOrder.Add(unit.networkID, 0);
				}

                if (!m_memberRole.ContainsKey(unit.networkID))
				{
                    // The role is derived from the unit's default role and also pushed back onto
                    // the unit, so both sides agree.
                    m_memberRole.Add(unit.networkID, GroupFormationRoleMap.GetFormationRole(unit.DefaultRole));
					unit.SetMemberRole(unit.DefaultRole);
				}

				// Resets any speed factor a previous group may have left on the unit.
				if (unit.move != null)
				{
					unit.move.teamSpeedFactor = 1.0f;
				}

                // Seeding with the current position guarantees the key exists, because the start
                // handlers index this dictionary without a check.
                if (!m_memberFinalTargetPos.ContainsKey(unit.networkID))
				{
                    m_memberFinalTargetPos.Add(unit.networkID, unitObject.transform.position);
				}

                // Order matters here. Slots must exist before sorting, the reference must be
                // chosen before handlers read it, and sorting must precede MemberChooseFormation,
                // which walks m_allMemberSorted.
                ComputeFormation();
                ChooseReference();
                SortMemberByFormation();
                MemberChooseFormation();
                // Only these command types are re-issued to the whole group when a member joins.
                // AreaDefend and FollowProtect keep running without a restart.
                if (m_commandType == TeamCommandType.ForceAttack ||
                    m_commandType == TeamCommandType.ForceMove ||
                    m_commandType == TeamCommandType.Hold ||
                    m_commandType == TeamCommandType.MoveAttack)
                {
                    ProcessCommand();
                }
                // Every member, including the new one, receives the refreshed teammate list.
                ShareTeammembers();

                unit.SetAreaGroup(this);
            }
		}

        /// <summary>
        /// Mirror of AddUnit: removes the unit's entries from each per-member dictionary, rebuilds
        /// the layout and clears the unit's group link last.
        /// </summary>
        public void RemoveUnit(UnityEngine.GameObject unitObject)
		{
            if (unitObject != null)
			{
                Unit unit = UnitManager.GetUnit(unitObject) as Unit;
                if (unit == null)
                {
                    return;
                }
                if (m_members.ContainsKey(unit.networkID))
				{
					m_members.Remove (unit.networkID);
                    m_unitMembers.Remove(unit.networkID);
				}
                if (m_memberState.ContainsKey(unit.networkID))
				{
					m_memberState.Remove (unit.networkID);
				}
                if (m_memberLastState.ContainsKey(unit.networkID))
				{
					m_memberLastState.Remove (unit.networkID);
				}
                if (m_groupFormation.ContainsKey(unit.networkID))
				{
					m_groupFormation.Remove (unit.networkID);
				}
                if (m_memberRole.ContainsKey(unit.networkID))
				{
					m_memberRole.Remove (unit.networkID);
				}
                if (m_groupFormationOrder.ContainsKey(unit.networkID))
				{
					m_groupFormationOrder.Remove (unit.networkID);
				}
                if (m_memberFinalTargetPos.ContainsKey(unit.networkID))
				{
					m_memberFinalTargetPos.Remove (unit.networkID);
				}

                // If the group is now empty, ChooseReference returns early, so m_referenceObject
                // still points at the removed object.
                ComputeFormation();
                ChooseReference();
                // Sorting and re-dispatch only happen while a command is active. With no command,
                // nobody needs new targets.
                if (m_commandType != TeamCommandType.None)
                {
                    SortMemberByFormation();
                    MemberChooseFormation();
                    if (m_commandType == TeamCommandType.ForceAttack ||
                    m_commandType == TeamCommandType.ForceMove ||
                    m_commandType == TeamCommandType.Hold ||
                    m_commandType == TeamCommandType.MoveAttack)
                    {
                        ProcessCommand();
                    }
                }
                // Remaining members get a teammate list without the removed unit.
                ShareTeammembers();

                unit.SetAreaGroup(null);
			}
        }

		/// <summary>
		/// Replaces any running command. The concrete command subclass is chosen by CommandType, so
		/// a CommandType that does not match the object's real class throws InvalidCastException on
		/// the cast.
		/// </summary>
		public void Command(TeamCommand command)
		{
			m_commandType = command.CommandType;

			// Old patrol points are always discarded, so any non-patrol command ends a running
			// patrol.
			m_patrolTargets.Clear ();

            // The command ID advances even for types that fall to the default case.
            addCommandID();

			switch (command.CommandType) 
			{
			case TeamCommandType.ForceMove:
				{
					TeamCommand_ForceMove tcfm = (TeamCommand_ForceMove)command;
					m_targetPos = tcfm.m_target;
				}
				break;
			case TeamCommandType.ForceAttack:
				{
					TeamCommand_ForceAttack tcfa = (TeamCommand_ForceAttack)command;
					m_targetObject = tcfa.m_target;
					if(m_targetObject != null)
					{
						m_targetPos = m_targetObject.transform.position;
					}
				}
				break;
			case TeamCommandType.MoveAttack:
				{
					TeamCommand_MoveAttack tcma = (TeamCommand_MoveAttack)command;
					m_targetPos = tcma.m_target;
				}
				break;
			case TeamCommandType.AreaDefend:
				{
					TeamCommand_AreaDefend tcad = (TeamCommand_AreaDefend)command;
					m_targetPos = tcad.m_target;
					m_defendDistance = tcad.m_distance;
					m_enemyDistance = tcad.m_enemyDistance;
				}
				break;
			case TeamCommandType.FollowProtect:
				{
					TeamCommand_FollowProtect tcfp = (TeamCommand_FollowProtect)command;
					m_targetObject = tcfp.m_target;
					m_followDistance = tcfp.m_distance;
					m_followEnemyDistance = tcfp.m_enemyDistance;
				}
				break;
			// A patrol is run as MoveAttack toward the first point, and UpdateMoveAttack advances
			// through the points. With no points, the type stays Patrol. Patrol has no handlers,
			// so nothing is dispatched.
			case TeamCommandType.Patrol:
				{
					TeamCommand_Patrol tcp = (TeamCommand_Patrol)command;
					if(tcp.m_targets != null)
					{
                        for (int i = 0; i < tcp.m_targets.Count; i++)
						{
                            Vector2 v2 = tcp.m_targets[i];
                            // Points are 2D; they become 3D positions with z = 0 on the same plane
                            // that ComputeTeamForward flattens to.
                            Vector3 v3 = new Vector3(v2.x, tcp.m_targets[i].y, 0);
                            m_patrolTargets.Add(v3);
							m_patrolStayTime = tcp.m_stayTime;
						}
					}
					// The stay time is taken from the command as points are copied; it only
					// matters when at least one point exists.
					if(m_patrolTargets.Count > 0)
					{
						m_commandType = TeamCommandType.MoveAttack;
						m_targetPos = m_patrolTargets[0];
					}
				}
				break;
			default:
				break;
			}

			// This sequence needs at least one member. ComputeTeamForward reads
			// m_referenceObject's transform, so calling Command on a group that never had members
			// throws. The target is amended first because the reference choice and the sort both
			// measure distance to it.
			AmendTargetPos ();
			ChooseReference ();
			SortMemberByFormation ();
			ComputeTeamForward ();
			MemberChooseFormation ();
			ProcessCommand ();
		}

		/// <summary>
		/// Per-tick driver. States are computed from each unit's isCommandCompleted flag (not from
		/// distance), then speeds, then the command's update handler. After that the group may drop
		/// back to None, and the shared target list is rebuilt.
		/// </summary>
		public void Update()
		{
			if (m_updateCmdFunc.ContainsKey (m_commandType))
			{
				// false selects the completion-flag test in ComputeMemberState, so movement
				// commands count as done only once the unit reports its own command complete.
				ComputeMemberState (false);
				RefreshSpeed ();
				m_updateCmdFunc [m_commandType] ();
			}

			// Runs even when no handler exists. An empty group counts as all-at-target, so a plain
			// command is reset to None.
			CheckAllMemberAtTarget ();

			// The list object is reused, not replaced, so members are given the same instance
			// every tick.
			m_teamTargets.Clear ();

			foreach (int iKey in m_members.Keys)
			{
				GameObject go = m_members[iKey];
                BaseUnit bu = UnitManager.GetUnit(go);
                if (bu is Unit)
				{
					Unit unit = (Unit)bu;
                    
					// Three sources feed the list, each deduplicated with Contains: the unit's
					// current target, an attacker the unit can still see, and the unit's final
					// target if it is hostile.
					if (unit.CurTarget != null && !m_teamTargets.Contains (unit.CurTarget))
					{
						m_teamTargets.Add (unit.CurTarget);
					}

                    if (unit.battle != null && unit.battle.enemyHitMe != null)
					{
                        BaseUnit target = unit.battle.enemyHitMe;
						if (unit.IsObjectInSight (target.gameObject) && !m_teamTargets.Contains (target))
						{
							m_teamTargets.Add (target);
						}
					}

                    BaseUnit finalTarget = UnitManager.GetUnit(unit.FinalTarget);
					if (finalTarget != null && unit.IsEnemy (finalTarget) && !m_teamTargets.Contains (finalTarget))
					{
						m_teamTargets.Add (finalTarget);
					}
				}
			}

			// Runs after the full union is built, so every member receives the same complete list
			// as both team targets and team enemies.
			foreach (int iKey in m_members.Keys)
			{
				GameObject go = m_members[iKey];
                BaseUnit bu = UnitManager.GetUnit(go);
				if (bu is Unit)
				{
					Unit unit = (Unit)bu;
					unit.SetTeamTargets (m_teamTargets);
					unit.SetTeamEnemies (m_teamTargets);
				}
			}
		}

		public void ResetRole()
		{
		}

		/// <summary>
		/// Resets the command to None when every member is AtTarget. MoveAttack is only reset once
		/// no patrol points remain, and AreaDefend, FollowProtect and Hold are never reset here. A
		/// member with no stored state reads as Formation, which keeps the group active.
		/// </summary>
		protected void CheckAllMemberAtTarget()
		{
			bool allMemberAtTarget = true;
			foreach (int iKey in m_members.Keys)
			{
				MemberState ms = GetMemberState(iKey);
				if(ms != MemberState.AtTarget)
				{
					allMemberAtTarget = false;
					break;
				}
			}

			// For example, a patrol with two points keeps MoveAttack while all members wait at a
			// point, and UpdateMoveAttack moves on to the next one.
			if (allMemberAtTarget)
			{
				if (m_commandType == TeamCommandType.MoveAttack)
				{
					if (m_patrolTargets.Count == 0)
					{
						m_commandType = TeamCommandType.None;
					}
				}
				else if (m_commandType != TeamCommandType.AreaDefend &&
					m_commandType != TeamCommandType.FollowProtect &&
					m_commandType != TeamCommandType.Hold)
				{
					m_commandType = TeamCommandType.None;
				}
			}
		}

		/// <summary>
		/// Builds one list of Units from m_members and gives that same list instance to every
		/// member through both setters.
		/// </summary>
		protected void ShareTeammembers()
        {
            List<Unit> allMembers = new List<Unit>();
            List<Unit> members = new List<Unit>();
            foreach (int iKey in m_members.Keys)
			{
                GameObject go = m_members[iKey];
                Unit unit = UnitManager.GetUnit(go) as Unit;
                allMembers.Add(unit);
                members.Add(unit);
            }

			foreach (int iKey in m_members.Keys)
			{
                GameObject go = m_members[iKey];
                Unit unit = UnitManager.GetUnit(go) as Unit;
                unit.SetTeammembers(members);
                unit.SetMyTeammates(members);
            }
        }

		/// <summary>
		/// Called when a command is (re)issued. States use the distance test (true) rather than
		/// completion flags, because the units have not been given the new order yet.
		/// </summary>
		protected void ProcessCommand()
		{
			if (m_startCmdFunc.ContainsKey (m_commandType))
			{
				ComputeMemberState (true);
				RefreshSpeed ();
				m_startCmdFunc [m_commandType] ();
			}
		}

		/// <summary>
		/// Only known members are updated. The previous value is saved first, so the current/last
		/// pair describes one transition.
		/// </summary>
		protected void SetMemberState(int member, MemberState state)
		{
			if (m_memberState.ContainsKey (member))
			{
				m_memberLastState [member] = GetMemberState (member);
				m_memberState [member] = state;
                Unit unit = UnitManager.GetUnit(member) as Unit;
                if (unit)
                {
                    unit.SetMemberState(state);
                }
			}
		}

        /// <summary>
        /// Forward is the unit direction from the reference member to the target, flattened to z =
        /// 0. Right is Cross(Vector3.forward, forward): a forward of (0,1,0) gives a right of
        /// (-1,0,0). If the reference stands on the target, the normalized zero vector stays zero,
        /// and all formation offsets collapse onto the target.
        /// </summary>
        protected void ComputeTeamForward()
        {
            m_teamForward = ( m_targetPos - m_referenceObject.transform.position ).normalized;
            m_teamForward.z = 0.0f;
            m_teamForward.Normalize();
            m_teamRight = Vector3.Cross(Vector3.forward, m_teamForward).normalized;
        }

        /// <summary>
        /// Members already within reach complete immediately. The reference member moves to the
        /// exact target, and the others move to the slot MemberChooseFormation stored for them.
        /// </summary>
        protected void StartForceMove()
		{
			foreach (int iKey in m_members.Keys)
			{
				GameObject go = m_members[iKey];
                Unit unit = UnitManager.GetUnit(go) as Unit;
				if (GetMemberState (iKey) == MemberState.AtTarget)
				{
					unit.CommandComplete ();
				}
				else
				{
					if (go == m_referenceObject)
					{
						m_memberFinalTargetPos[iKey] = m_targetPos;
						unit.Command(new UnitCommand_ForceMove(m_targetPos));
					}
					else
					{
                        unit.Command(new UnitCommand_ForceMove(m_memberFinalTargetPos[iKey]));
					}
				}
			}
		}

		/// <summary>
		/// Fires CommandComplete once per member, on the tick its state first becomes AtTarget.
		/// </summary>
		protected void UpdateForceMove()
		{
            foreach (int iKey in m_members.Keys)
			{
				GameObject go = m_members[iKey];
                Unit unit = UnitManager.GetUnit(go) as Unit;
				if (GetMemberState (iKey) == MemberState.AtTarget && GetMemberLastState (iKey) != MemberState.AtTarget)
				{
					unit.CommandComplete ();
				}
			}
		}

		/// <summary>
		/// Does nothing if the target object is null. Members for which the target is a valid enemy
		/// attack it directly. The rest move-attack toward their formation slot, with the reference
		/// heading to the target point.
		/// </summary>
		protected void StartForceAttack()
		{
			if (m_targetObject != null)
			{
				foreach (int iKey in m_members.Keys)
				{
					GameObject go = m_members[iKey];
                    Unit unit = UnitManager.GetUnit(go) as Unit;
                    if (unit.IsValidEnemy(m_targetObject))
                    {
                        unit.Command(new UnitCommand_ForceAttack(m_targetObject));
                    }
                    else
                    {
                        if (go == m_referenceObject)
                        {
                            m_memberFinalTargetPos[iKey] = m_targetPos;
                            unit.Command(new UnitCommand_MoveAttack(m_targetPos));
                        }
                        else
                        {
                            unit.Command(new UnitCommand_MoveAttack(m_memberFinalTargetPos[iKey]));
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Once the target has no unit, is dead or is inactive, every member is told its command is
		/// complete. The command type itself is left as ForceAttack.
		/// </summary>
		protected void UpdateForceAttack()
		{
            BaseUnit bu = UnitManager.GetUnit(m_targetObject);
            if (bu == null || bu.isDead || !m_targetObject.activeInHierarchy)
            {
                foreach (int iKey in m_members.Keys)
                {
                    GameObject go = m_members[iKey];
                    Unit unit = UnitManager.GetUnit(go) as Unit;
                    unit.CommandComplete();
                }
            }
		}

		/// <summary>
		/// Same dispatch as StartForceMove, but with move-attack orders, so members engage enemies
		/// on the way.
		/// </summary>
		protected void StartMoveAttack()
		{
			foreach (int iKey in m_members.Keys)
			{
				GameObject go = m_members[iKey];
                Unit unit = UnitManager.GetUnit(go) as Unit;
				if (GetMemberState (iKey) == MemberState.AtTarget)
				{
					unit.CommandComplete ();
				}
				else
				{
					if (go == m_referenceObject)
					{
						m_memberFinalTargetPos[iKey] = m_targetPos;
						unit.Command(new UnitCommand_MoveAttack(m_targetPos));
					}
					else
					{
						unit.Command(new UnitCommand_MoveAttack(m_memberFinalTargetPos[iKey]));
					}
				}
			}
		}

		/// <summary>
		/// With more than one patrol point, the group waits at each point and then cycles. With
		/// zero or one point, it behaves like a plain move-attack and only completes members on
		/// arrival.
		/// </summary>
		protected void UpdateMoveAttack()
		{
			if (m_patrolTargets.Count > 1)
			{
				bool allAtTarget = true;
				foreach (int iKey in m_members.Keys)
				{
					GameObject go = m_members[iKey];
					Unit unit = UnitManager.GetUnit(go) as Unit;
					if (GetMemberState (iKey) == MemberState.AtTarget && GetMemberLastState (iKey) != MemberState.AtTarget)
					{
						unit.CommandComplete ();
					}
					if (GetMemberState (iKey) != MemberState.AtTarget)
					{
						allAtTarget = false;
					}
				}

				// m_patrolStayStartTime is -1 while not waiting. The first all-arrived tick
				// records the time, and the point advances only after more than m_patrolStayTime
				// has passed.
				if (allAtTarget)
				{
					float curTime = PvpTime.time;
                    if (m_patrolStayStartTime < 0)
                    {
                        m_patrolStayStartTime = curTime;
                    }
                    else if (curTime - m_patrolStayStartTime > m_patrolStayTime)
                    {
                        m_patrolStayStartTime = -1;
                        // Rotating rather than removing keeps the loop endless: points A,B,C
                        // become B,C,A and the new goal is B. The same re-issue pipeline as
                        // Command then runs.
                        Vector3 first = m_patrolTargets[0];
                        m_patrolTargets.RemoveAt(0);
                        m_patrolTargets.Add(first);
                        m_commandType = TeamCommandType.MoveAttack;
                        m_targetPos = m_patrolTargets[0];
                        AmendTargetPos();
                        ChooseReference();
                        SortMemberByFormation();
                        ComputeTeamForward();
                        MemberChooseFormation();
                        ProcessCommand();
                    }
				}
			}
			else
			{
                foreach (int iKey in m_members.Keys)
                {
                    GameObject go = m_members[iKey];
                    Unit unit = UnitManager.GetUnit(go) as Unit;
                    if (GetMemberState(iKey) == MemberState.AtTarget && GetMemberLastState(iKey) != MemberState.AtTarget)
                    {
                        unit.CommandComplete();
                    }
                }
			}
		}

		/// <summary>
		/// Members inside the defend radius get an area-defend order with fixed ranges 800 and 300.
		/// Others force-move to the centre first. Every member receives the enemies found within
		/// m_enemyDistance of the centre.
		/// </summary>
		protected void StartAreaDefend()
		{
			foreach (int iKey in m_members.Keys)
			{
				GameObject go = m_members[iKey];
                Unit unit = UnitManager.GetUnit(go) as Unit;
				if (GetMemberState (iKey) == MemberState.AtTarget)
				{
                    unit.Command(new UnitCommand_AreaDefend(m_targetPos, 800, 300));
				}
				else
				{
					unit.Command(new UnitCommand_ForceMove(m_targetPos));
				}
                unit.SetDefendAreaEnemis (SearchEnemisInDefendArea (m_targetPos, m_enemyDistance));
			}
		}

		/// <summary>
		/// Switches a member to area-defend once, on its transition into AtTarget, and refreshes
		/// every member's enemy list each tick.
		/// </summary>
		protected void UpdateAreaDefend()
		{
			foreach (int iKey in m_members.Keys)
			{
				GameObject go = m_members[iKey];
                Unit unit = UnitManager.GetUnit(go) as Unit;
                var enemies = SearchEnemisInDefendArea(m_targetPos, m_enemyDistance);
                var ms = GetMemberState(iKey);
				var mls = GetMemberLastState(iKey);
				if (ms == MemberState.AtTarget && mls != MemberState.AtTarget)
				{
                    unit.Command(new UnitCommand_AreaDefend(m_targetPos, 800, 300));
				}
                unit.SetDefendAreaEnemis(enemies);
			}
		}

		/// <summary>
		/// Only issued while the protected unit exists, is alive and is active. The follow order
		/// uses fixed distances of 200 and 300, and enemies are searched around the protected unit
		/// within m_followEnemyDistance.
		/// </summary>
		protected void StartFollowProtect()
		{
            BaseUnit bu = UnitManager.GetUnit(m_targetObject);
			if (bu != null && !bu.isDead && m_targetObject.activeInHierarchy)
			{
				var enemies = SearchEnemisInDefendArea(m_targetObject.transform.position, m_followEnemyDistance);
				foreach (int iKey in m_members.Keys)
				{
					GameObject go = m_members[iKey];
					Unit unit = UnitManager.GetUnit(go) as Unit;
					unit.Command (new UnitCommand_FollowProtect (m_targetObject, 200.0f, 300.0f));
                    unit.SetDefendAreaEnemis(enemies);
				}
			}
		}

		/// <summary>
		/// While the protected unit is valid, only the enemy lists are refreshed. Once it is gone,
		/// the group drops to None and every member completes.
		/// </summary>
		protected void UpdateFollowProtect()
		{
            BaseUnit bu = UnitManager.GetUnit(m_targetObject);
			if (bu != null && !bu.isDead && m_targetObject.activeInHierarchy)
			{
				var enemies = SearchEnemisInDefendArea(m_targetObject.transform.position, m_followEnemyDistance);
				foreach (int iKey in m_members.Keys)
				{
					GameObject go = m_members[iKey];
					Unit unit = UnitManager.GetUnit(go) as Unit;
					unit.SetDefendAreaEnemis(enemies);
				}
			}
			else
			{
				m_commandType = TeamCommandType.None;
				foreach (int iKey in m_members.Keys)
				{
					GameObject go = m_members[iKey];
					Unit unit = UnitManager.GetUnit(go) as Unit;
					unit.CommandComplete ();
				}
			}
		}

		/// <summary>
		/// Stops each member where it stands before giving it the hold order. Members that are not
		/// Units are skipped.
		/// </summary>
		protected void StartHold()
		{
			foreach (int iKey in m_members.Keys)
			{
				GameObject go = m_members[iKey];
                Unit unit = UnitManager.GetUnit(go) as Unit;
				if (unit != null)
				{
					unit.StopMove ();
					unit.Command (new UnitCommand_Hold ());
				}
			}
		}

		/// <summary>
		/// Registered so that Hold has an update handler, which makes Update keep recomputing
		/// states (always AtTarget) and speeds.
		/// </summary>
		protected void UpdateHold()
		{
		}
        /// <summary>
        /// Negative means no patrol stay is in progress; see UpdateMoveAttack.
        /// </summary>
        protected float m_patrolStayStartTime = -1;

		/// <summary>
		/// Sets each active member's state for the current command. Inactive or destroyed member
		/// objects are skipped, so their state keeps its previous value. With startCmd true,
		/// reaching means being within m_targetDistance (default 50) of either the member's
		/// formation point or the target. Otherwise the unit's own completion flag decides.
		/// </summary>
		protected void ComputeMemberState(bool startCmd)
		{
			foreach (int iKey in m_members.Keys)
			{
				GameObject go = m_members[iKey];
				if (go == null || !go.activeInHierarchy)
				{
					continue;
				}
				Vector3 memberPos = go.transform.position;
                Unit unit = UnitManager.GetUnit(go) as Unit;
				// The offset comes from m_groupFormation. AddUnit seeds each entry with
				// Vector3.zero, so the formation point equals m_targetPos unless the entry is
				// changed.
				Vector3 memberTargetPos = m_targetPos + m_teamForward * GetMemberFormation (iKey).z + m_teamRight * GetMemberFormation (iKey).x;
				bool memberReachTarget = false;
				if (startCmd)
				{
					memberReachTarget = Util2D.Distance2DLogic (memberPos, memberTargetPos, false) < m_targetDistance || Util2D.Distance2DLogic (memberPos, m_targetPos, false) < m_targetDistance;
				}
				else
				{
					memberReachTarget = unit.isCommandCompleted;
				}
				switch (m_commandType) 
				{
				case TeamCommandType.ForceAttack:
                    // Attack state ignores the reach test entirely: a member is AtTarget only
                    // while the target is within its attack range.
                    if (unit.IsInAttackRange(m_targetObject))
					{
						SetMemberState (iKey, MemberState.AtTarget);
					}
					else
					{
						SetMemberState (iKey, MemberState.Formation);
					}
					break;
				case TeamCommandType.ForceMove:
                case TeamCommandType.MoveAttack:
					if (memberReachTarget)
					{
						SetMemberState (iKey, MemberState.AtTarget);
					}
					else
					{
						SetMemberState (iKey, MemberState.Formation);
					}
					break;
				case TeamCommandType.FollowProtect:
					if (m_targetObject != null && Util2D.Distance2DLogic (memberPos, m_targetObject.transform.position, false) < m_followDistance)
					{
						SetMemberState (iKey, MemberState.AtTarget);
					}
					else
					{
						SetMemberState (iKey, MemberState.Formation);
					}
					break;
				case TeamCommandType.AreaDefend:
					if (Util2D.Distance2DLogic (memberPos, m_targetPos, false) < m_defendDistance)
					{
						SetMemberState (iKey, MemberState.AtTarget);
					}
					else
					{
						SetMemberState (iKey, MemberState.Formation);
					}
					break;
				// Hold has no destination, so every member counts as arrived.
				case TeamCommandType.Hold:
					SetMemberState (iKey, MemberState.AtTarget);
					break;
				default:
					break;
				}
			}
		}

		/// <summary>
		/// Maps state to speed. Formation uses the team speed (the slowest member's, from
		/// ChooseReference). AtTarget and NeedSpeedUp use the unit's own buff speed. NeedSlowDown
		/// uses half the team speed, so a team speed of 3 gives 1.5. Any other state yields 0.
		/// </summary>
		protected void RefreshSpeed()
		{
			foreach (int iKey in m_members.Keys)
			{
				GameObject go = m_members[iKey];
                Unit unit = UnitManager.GetUnit(go) as Unit;
				if (unit == null || unit.move == null)
				{
					continue;
				}
				MemberState ms = GetMemberState (iKey);
				float newSpeed = 0.0f;
				switch (ms) 
				{
				case MemberState.Formation:
					newSpeed = m_teamSpeed;
					break;
				case MemberState.AtTarget:
					newSpeed = unit.move.buffSpeed;
					break;
				case MemberState.NeedSpeedUp:
					newSpeed = unit.move.buffSpeed;
					break;
				case MemberState.NeedSlowDown:
					newSpeed = m_teamSpeed * 0.5f;
					break;
				default:
					break;
				}
                if (unit != null)
                {
                    unit.SmoothSetSpeed(newSpeed);
                }
			}
		}

		/// <summary>
		/// Chooses the member that the rest of the layout is measured from, and sets the team
		/// speed. A single member is always the reference and sets the speed alone. With no
		/// members, both values are left unchanged.
		/// </summary>
		protected void ChooseReference()
		{
			if (m_members.Count == 0)
			{
				return;
			}
			if (m_members.Count == 1)
			{
				foreach (int iKey in m_members.Keys)
				{
					GameObject go = m_members[iKey];
					m_referenceObject = go;
					Unit unit = UnitManager.GetUnit(go) as Unit;
					if (null == unit)
					{
						continue;
					}
					if (unit.move != null)
					{
						m_teamSpeed = unit.move.buffSpeed;
					}
				}
			}
			else if (m_members.Count > 1)
			{
				// Role wins first: a lower role value replaces the reference. A member whose role
				// equals the best so far takes over only if it is closer to the target than the
				// closest member seen so far. The closest distance is tracked across all members,
				// not per role.
				float minDistance = float.MaxValue;
				float minSpeed = float.MaxValue;
				GroupFormationRole maxRole = GroupFormationRole.Back;
				foreach (int iKey in m_members.Keys)
				{
					GameObject go = m_members[iKey];
					float dis = Util2D.Distance2DLogic (go.transform.position, m_targetPos, false);
					Unit unit = UnitManager.GetUnit(go) as Unit;
					if (null == unit)
					{
						continue;
					}
					// A member without a move component counts as infinitely fast, so it never
					// lowers the team speed.
					float spd = unit.move != null ? unit.move.buffSpeed : float.MaxValue;
					if (m_memberRole.ContainsKey (iKey))
					{
						if (m_memberRole [iKey] < maxRole)
						{
							maxRole = m_memberRole [iKey];
							m_referenceObject = go;
						}
						else if (m_memberRole [iKey] == maxRole && dis < minDistance)
						{
							m_referenceObject = go;
						}
					}
					else
					{
						if (Util2D.Distance2DLogic (go.transform.position, m_targetPos, false) < minDistance)
						{
							m_referenceObject = go;
						}
					}
					if (Util2D.Distance2DLogic (go.transform.position, m_targetPos, false) < minDistance)
					{
						minDistance = dis;
					}
					if (spd < minSpeed)
					{
						minSpeed = spd;
					}
				}
				// The clamp keeps the speed finite: if no member has a move component, minSpeed
				// stays at float.MaxValue and becomes 1000000.
				m_teamSpeed = Mathf.Clamp (minSpeed, 0.0f, 1000000.0f);
			}
		}

        /// <summary>
        /// Returns the connected-area number of the nearest node on the active A* graph. It returns
        /// 0 when no graph is active or no node is found, so positions off every graph all share
        /// area 0.
        /// </summary>
        protected uint GetAreaID(Vector3 position)
        {
            uint area = 0;
            if (AstarPath.active != null)
            {
                var info = AstarPath.active.GetNearest(position, NNConstraint.Default);
                if (info.node != null)
                {
                    area = info.node.Area;
                }
            }
            return area;
        }

        /// <summary>
        /// For commands aimed at an object (FollowProtect, ForceAttack, or None), the target point
        /// follows that object's current position. The point is then clamped into the camera render
        /// rectangle on x and y.
        /// </summary>
        protected void AmendTargetPos()
        {
            Vector3 target = m_targetPos;
            if (m_commandType == TeamCommandType.FollowProtect || m_commandType == TeamCommandType.ForceAttack || m_commandType == TeamCommandType.None)
            {
                if (m_targetObject != null)
                {
                    target = m_targetObject.transform.position;
                }
            }

            Rect r; 
            if(null != CameraController.instance)
            {
                r = CameraController.instance.CameraRenderRect;
                target.x = Mathf.Clamp(target.x, r.min.x, r.max.x );
                target.y = Mathf.Clamp(target.y, r.min.y, r.max.y );
            }

            if (m_referenceObject != null)
            {
                Unit refU = UnitManager.GetUnit(m_referenceObject) as Unit;
                if (AstarPath.active != null && !refU.isFlyUnit)
                {

                }
            }
			
            m_targetPos = target;
        }

        /// <summary>
        /// Builds up to 31 distinct slot offsets, in columns that widen as they go back,
        /// alternating left and right. With spacing 20, the first six slots are (0,0), (10,-14),
        /// (-10,-14), (0,-28), (-20,-28) and (20,-28). Here x is sideways and z is depth behind the
        /// target. Slots that share a rank and lateral index are recorded as mirrors: 1 and 2, and
        /// 4 and 5.
        /// </summary>
        protected void ComputeFormation()
        {
            int row = 0;
            int col = 0;
            bool leftFirst = true;
            m_formationPositions.Clear();
            m_symmetricPos.Clear();
            Dictionary<int, int> rows = new Dictionary<int, int>();
            Dictionary<int, int> cols = new Dictionary<int, int>();
            // Five slots per member leave spare positions when some fall outside the group's
            // pathfinding area.
            int count = m_members.Count * 5;
            for (int i = 0; i < count; i++)
            {
                Vector3 hpos = leftFirst ? Vector3.left : Vector3.right;
                float zpos = m_memberDistance * 0.7f * col;
                // Odd columns put slots at half-spacing offsets (10, 30, ...). Even columns start
                // on the centre line and step by whole spacings (0, 20, 20, 40, 40, ...).
                float xpos = col % 2 != 0 ? ((row >> 1) + 0.5f) * m_memberDistance : ((row + 1 >> 1) * m_memberDistance);
                // Once 31 offsets exist, further entries repeat the last one, so the list still
                // has count entries for index-based access.
                if (m_formationPositions.Count <= 30)
                {
                    m_formationPositions.Add(Vector3.back * zpos + hpos * xpos);
                }
                else
                {
                    Vector3 v = m_formationPositions[m_formationPositions.Count - 1];
                    m_formationPositions.Add(v);
                }
                int r = col;
                int c = col % 2 != 0 ? (row >> 1) : ((row + 1) >> 1);
                rows.Add(i, r);
                cols.Add(i, c);
                leftFirst = !leftFirst;


                // Column c holds c+1 slots; reaching that many resets row and moves one column
                // further back.
                if (row >= col)
                {
                    row = 0;
                    col++;
                }
                else
                {
                    row++;
                }
            }

            // Only neighbouring indices are compared, which is enough because mirror pairs are
            // generated consecutively.
            for (int i = 0; i < count - 1; i++)
            {
                if (cols[i] == cols[i + 1] && rows[i] == rows[i + 1])
                {
                    m_symmetricPos.Add(i, i + 1);
                    m_symmetricPos.Add(i + 1, i);
                }
            }
        }

        /// <summary>
        /// Sorts members using GroupRoleComp on their role and distance to the target. Each
        /// member's resulting index is recorded so MemberChooseFormation can match members to
        /// slots.
        /// </summary>
        protected void SortMemberByFormation()
        {
            m_allMemberSorted.Clear();
			foreach (int iKey in m_members.Keys)
			{
				GameObject go = m_members[iKey];
                float dis = Util2D.Distance2DLogic(m_targetPos, go.transform.position, false);
				GroupFormationOrder memberline = new GroupFormationOrder(go, dis, GetMemberRole(iKey));
                m_allMemberSorted.Add(memberline);
            }
            m_allMemberSorted.Sort(m_comparer);
			for (int i = 0; i < m_allMemberSorted.Count; i++)
			{
                Unit unit = UnitManager.GetUnit(m_allMemberSorted[i].m_memberGO) as Unit;
                if (unit != null)
                {
                    m_groupFormationOrder[unit.networkID] = i;
                }
            }
        }

        /// <summary>
        /// Keeps each member's offset from the group's box centre (stored as a logic position by
        /// makeStabilizePosition). The offset is converted to a game position and re-anchored on
        /// the target.
        /// </summary>
        private void makeOriginalGroupPos(Vector3 center)
        {
            var enumer = m_members.GetEnumerator();
            while (enumer.MoveNext())
            {
                Vector3 newPos = m_targetPos + (AstarUtil.LogicToGamePos(m_memberFinalTargetPos[enumer.Current.Key] - center));
                m_memberFinalTargetPos[enumer.Current.Key] = newPos;
            }
        }

        /// <summary>
        /// Sends every member to the single target point, dropping their relative layout.
        /// </summary>
        private void makeRectangleGroupPos()
        {
            var enumer = m_members.GetEnumerator();
            while (enumer.MoveNext())
            {
                m_memberFinalTargetPos[enumer.Current.Key] = m_targetPos;
            }
        }

        /// <summary>
        /// Returns true when the current spread should not be preserved. That happens when the box
        /// exceeds AstarUtil.GroupMaxSize on either side, when its long-to-short ratio exceeds
        /// GroupSideRatio, or when it is too sparse.
        /// </summary>
        public bool needRelayoutGroup(Vector2 groupSize)
        {
            // very simple: we assume that groups units are fixed, and each unit's radius is equal (AstarUtil.groupUnitDefaultRadius)
            Vector2 mas = AstarUtil.GroupMaxSize;
            if (mas.x < groupSize.x || AstarUtil.GroupMaxSize.y < groupSize.y)
            {
                return true;
            }
            float max = Mathf.Max(groupSize.x, groupSize.y);
            float min = Mathf.Min(groupSize.x, groupSize.y);
            float ratio = max / min;
            // A zero short side makes the ratio infinite. A box of zero size makes it NaN, and
            // then this comparison is false.
            if (AstarUtil.GroupSideRatio < ratio)
            {
                return true;
            }
            float totalGroupArea = (groupSize.x) * (groupSize.y);
            var enumer = m_unitMembers.GetEnumerator();
            float totalUnitArea = 0;
            // here we count each unit collider as a square (lost some part, but much save some time)
            while (enumer.MoveNext())
            {
                totalUnitArea += ((2 * enumer.Current.Value.bodyRadius) * (2 * enumer.Current.Value.bodyRadius));
            }
            // For example, two units of radius 5 in a 40 by 10 box give 400 / (100 + 100) = 2. A
            // larger value means more empty space per unit.
            float areaRatio = totalGroupArea / totalUnitArea;
            if (AstarUtil.GroupUnitAreaRatio < areaRatio)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used instead of slot assignment when AstarUtil.StabilizeTeam is on. It first records
        /// every member's logic position as its final target. It then measures the group's bounding
        /// box on x and z, with body radii added beyond the first member, and either keeps the
        /// layout or collapses it onto the target.
        /// </summary>
        private void makeStabilizePosition()
        {
            Vector3 min = Vector3.zero;
            Vector3 max = Vector3.zero;
            var enumer = m_members.GetEnumerator();
            min = Vector3.zero;
            max = Vector3.zero;
            int count = 0;
            while (enumer.MoveNext())
            {
                var ele = enumer.Current;
                Vector3 targetPos = AstarUtil.GameToLogicPos(ele.Value.transform.position);
                // first make all the final target pos as the current unit pos, in case two units never stop
                m_memberFinalTargetPos[enumer.Current.Key] = targetPos;
                // The radius lookup needs m_unitMembers to hold every key in m_members, which
                // AddUnit and RemoveUnit maintain together.
                float r = m_unitMembers[enumer.Current.Key].bodyRadius;
                if (count == 0)
                {
                    min = max = targetPos;
                }
                else
                {
                    if (min.x > targetPos.x - r)
                    {
                        min.x = targetPos.x - r;
                    }
                    else if (max.x < targetPos.x + r)
                    {
                        max.x = targetPos.x + r;
                    }
                    if (min.z > targetPos.z - r)
                    {
                        min.z = targetPos.z - r;
                    }
                    else if (max.z < targetPos.z + r)
                    {
                        max.z = targetPos.z + r;
                    }
                }
                count++;
            }
            // Only x and z of the box are used; the logic plane is treated as x/z here.
            Vector3 size = max - min;
            Vector2 gs = new Vector2(size.x, size.z);
            
            if (needRelayoutGroup(gs))
            {
                makeRectangleGroupPos();
            }
            else
            {
                Vector3 center = min + size / 2;
                makeOriginalGroupPos(center);
            }

            
        }

        /// <summary>
        /// Assigns each member a final position from the formation slots rotated onto the team
        /// axes, then pushes the whole layout forward. Requires SortMemberByFormation to have run,
        /// since slots are given by sorted index.
        /// </summary>
        protected void MemberChooseFormation()
        {
            // when stabilize team feature opened, the units keep their current layout, no need to choose formation
            if (AstarUtil.StabilizeTeam)
            {
                makeStabilizePosition();
                return;
            }
            // Swaps a member with the member in its mirror slot when each is closer to the other's
            // slot. This stops two members from crossing paths to reach opposite sides.
            for (int i = 0; i < m_allMemberSorted.Count; i++)
            {
				GroupFormationOrder mlParent = m_allMemberSorted[i];
				GameObject member = mlParent.m_memberGO;
                Unit unit = UnitManager.GetUnit(member) as Unit;
                int mleft = m_groupFormationOrder[unit.networkID];
                if (m_symmetricPos.ContainsKey(mleft))
                {
                    int mright = m_symmetricPos[mleft];
                    if (mright < m_allMemberSorted.Count)
                    {
                        Vector3 fl = m_formationPositions[i];
                        Vector3 fr = m_formationPositions[mright];
                        GroupFormationOrder mrParent = m_allMemberSorted[mright];
                        GameObject member2 = mrParent.m_memberGO;
                        Vector3 formationPosLeft = m_targetPos + m_teamForward * fl.z + m_teamRight * fl.x;
                        Vector3 formationPosRight = m_targetPos + m_teamForward * fr.z + m_teamRight * fr.x;
                        if (Util2D.Distance2DLogic(member.transform.position, formationPosLeft, false) > Util2D.Distance2DLogic(member.transform.position, formationPosRight, false) &&
                            Util2D.Distance2DLogic(member2.transform.position, formationPosLeft, false) < Util2D.Distance2DLogic(member2.transform.position, formationPosRight, false))
                        {
                            m_allMemberSorted[mleft] = mrParent;
                            m_allMemberSorted[mright] = mlParent;
                        }
                    }
                }
            }

            // A slot is usable if it lies in the group's pathfinding area. Within the range of
            // member indices, a slot outside the area is still usable when the member sorted at
            // that index can fly.
            List<Vector3> validTargets = new List<Vector3>();
            for (int i = 0; i < m_formationPositions.Count; i++)
            {
                Vector3 formationPos = m_targetPos + m_teamForward * m_formationPositions[i].z + m_teamRight * m_formationPositions[i].x;
                if (GetAreaID(formationPos) == m_areID)
                {
                    validTargets.Add(formationPos);
                }
                else if (i < m_allMemberSorted.Count)
                {
                    Unit unit = UnitManager.GetUnit(m_allMemberSorted[i].m_memberGO) as Unit;
                    if (unit.isFlyUnit)
                    {
                        validTargets.Add(formationPos);
                    }
                }
            }

            // Member i gets usable slot i. If there are fewer usable slots than members, the extra
            // members share the last usable slot. With no usable slot, everyone targets the point
            // itself.
            Vector3 farestTargetPos = m_targetPos;
            if (validTargets.Count > 0)
            {
                for (int i = 0; i < m_allMemberSorted.Count; i++)
                {
                    int realOrder = Mathf.Min(i, validTargets.Count - 1);
                    Unit unit = UnitManager.GetUnit(m_allMemberSorted[i].m_memberGO) as Unit;
                    m_memberFinalTargetPos[unit.networkID] = validTargets[realOrder];
                }
                farestTargetPos = validTargets[Mathf.Clamp(m_allMemberSorted.Count - 1, 0, validTargets.Count - 1)];
            }
            else
            {
                for (int i = 0; i < m_allMemberSorted.Count; i++)
                {
                    Unit unit = UnitManager.GetUnit(m_allMemberSorted[i].m_memberGO) as Unit;
                    m_memberFinalTargetPos[unit.networkID] = m_targetPos;
                }
            }

            // Every target is shifted forward by half the distance from the target to the last
            // assigned slot. For example, with three members the last slot is (-10,-14), about
            // 17.2 away, so all targets move about 8.6 ahead. The shift centres the formation on
            // the target instead of trailing behind it.
            float distance = Vector3.Distance(farestTargetPos, m_targetPos);
            foreach (int iKey in m_members.Keys)
            {
                m_memberFinalTargetPos[iKey] += (m_teamForward * distance * 0.5f);
            }
        }

		/// <summary>
		/// Unknown members read as Formation, never AtTarget, so they keep the group from counting
		/// as arrived.
		/// </summary>
		protected MemberState GetMemberState(int member)
		{
			MemberState ms = MemberState.Formation;
			if (m_memberState.ContainsKey (member))
			{
				ms = m_memberState [member];
			}
			return ms;
		}

		protected MemberState GetMemberLastState(int member)
		{
			MemberState ls = MemberState.Formation;
			if (m_memberLastState.ContainsKey (member))
			{
				ls = m_memberLastState [member];
			}
			return ls;
		}

		/// <summary>
		/// Unknown members get a zero offset, which puts them on the target point itself.
		/// </summary>
		protected Vector3 GetMemberFormation(int member)
		{
            Vector3 fo = Vector3.zero;
			if (m_groupFormation.ContainsKey (member))
			{
				fo = m_groupFormation [member];
			}
			return fo;
		}

		/// <summary>
		/// Unknown members are treated as Mid role when sorting.
		/// </summary>
		protected GroupFormationRole GetMemberRole(int member)
		{
			GroupFormationRole role = GroupFormationRole.Mid;
			if (m_memberRole.ContainsKey (member))
			{
				role = m_memberRole [member];
			}
			return role;
		}

		/// <summary>
		/// Returns units within radius of center that the reference member considers enemies.
		/// Hostility is judged from the reference member alone, so a reference object must exist.
		/// </summary>
		protected List<BaseUnit> SearchEnemisInDefendArea(Vector3 center, float radius)
		{
			List<BaseUnit> enemies = new List<BaseUnit>();
            List<BaseUnit> unitsInCircle = new List<BaseUnit>();
            UnitManager.GetUnitsInCircle(center, radius, ref unitsInCircle);
            Unit refUnit = UnitManager.GetUnit(m_referenceObject) as Unit;
            for (int i = 0; i < unitsInCircle.Count; i++) 
			{
                BaseUnit unit = unitsInCircle[i];
				if (refUnit.IsEnemy(unit))
				{
					enemies.Add (unit);
				}
			}
			return enemies;
		}
	}
}
